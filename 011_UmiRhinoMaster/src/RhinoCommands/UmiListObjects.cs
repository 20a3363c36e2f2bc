/*
 * Shows a window summarizing UMI objects. One view model is reused across runs, and the window is
 * recreated whenever the previous one is closed or hidden. Each run refreshes the view model from
 * the context before showing the window.
 */
using System;
using System.Windows.Interop;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Umi.RhinoMaster.Services;
using Umi.RhinoMaster.ViewModels;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("1f194705-03bd-41e2-b3e0-df0b9375cac0")]
    public class UmiListObjects : UmiCommand
    {
        /// <summary>
        /// Created on the first run and kept, so every window built by this command binds to the
        /// same object.
        /// </summary>
        private ObjectsSummaryViewModel vm;
        private ObjectsSummaryWindow window;

        public override string EnglishName
        {
            get
            {
                return "UmiListObjects";
            }
        }

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            if (this.vm == null)
            {
                this.vm = new ObjectsSummaryViewModel(ServiceContainer.SafeInstance.EventSource);
            }

            // A WPF window cannot be shown again after it is closed, so a closed, hidden or
            // never-loaded window is replaced by a new one bound to the same view model.
            if (this.window == null || this.window.Visibility != System.Windows.Visibility.Visible || this.window.IsLoaded == false)
            {
                this.window = new ObjectsSummaryWindow
                {
                    DataContext = this.vm,
                };

                // Making Rhino's main window the owner keeps the summary window above Rhino and
                // minimizes and closes it along with Rhino.
                var helper = new System.Windows.Interop.WindowInteropHelper(this.window);
                helper.Owner = RhinoApp.MainWindowHandle();
            }

            // Refreshing before Show means an already open window is also updated with current
            // data on each run.
            this.vm.PopulateFrom(context);
            this.window.Show();

            return Result.Success;
        }
    }
}

/*
 * A WPF progress window that tells a close made by code apart from a close made by the user. Only
 * a user close, such as the title-bar button, runs the view model's cancellation action. Closing
 * through IProgressWindow.Close sets a flag first, so Window_Closing skips cancellation.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Umi.RhinoServices.Progress
{
    public partial class ProgressWindow : Window, IProgressWindow
    {
        private bool isClosing;
        private bool isClosingProgrammatically;

        public ProgressWindow()
        {
            InitializeComponent();

            // The cast relies on the DataContext being a ProgressWindowViewModel after
            // InitializeComponent and throws if it is not.
            ViewModel = (ProgressWindowViewModel)DataContext;
        }

        public ProgressWindowViewModel ViewModel { get; }

        void IProgressWindow.Close()
        {
            // Ignores a repeated call, or a call made while a close is already under way.
            if (!isClosing && !isClosingProgrammatically)
            {
                isClosingProgrammatically = true;
                Close();
            }
        }

        internal void ConnectToRhino(IntPtr mainRhinoWindowHandle)
        {
            var helper = new WindowInteropHelper(this);

            // Makes the Rhino main window the owner of this WPF window.
            helper.Owner = mainRhinoWindowHandle;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Set for both kinds of close, so a later IProgressWindow.Close call becomes a no-op.
            isClosing = true;

            if (!isClosingProgrammatically)
            {
                ViewModel.CancellationAction();
            }
        }
    }
}

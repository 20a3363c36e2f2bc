/*
 * Opens a saved UMI project bundle through the ProjectOpener service, supplying a way to display
 * warnings and a way to find building objects.
 */
using System;
using System.Linq;
using System.Windows;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.ObjectSettings;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("57c0feea-668b-4345-8086-ff402ef8bece")]
    [CommandStyle(Rhino.Commands.Style.ScriptRunner)]
    public class UmiOpenProject : Command
    {
        public override string EnglishName
        {
            get
            {
                return "UmiOpenProject";
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The first callback joins all load warnings into one message box, one warning per
            // line. The second returns the ids of objects under the umi::Buildings layer tree of a
            // given source document, so the opener can pick out objects on that layer tree.
            return ServiceContainer.SafeInstance.ProjectOpener.LoadBundle(
                mode == RunMode.Interactive,
                warnings =>
                {
                    MessageBox.Show(string.Join(Environment.NewLine, warnings), "Warnings during project load", MessageBoxButton.OK, MessageBoxImage.Warning);
                },
                sourceDoc => sourceDoc.LayerTreeObjects("umi::Buildings", false).Select(o => o.Id));
        }
    }
}

/*
 * Opens the results viewer panel, first running the Umi command when no context is current, and
 * cancels if there is still no context afterwards.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Umi.RhinoMaster.Viewer;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("4dae2d07-0a4f-47ce-a3a1-95c1588b2caa")]
    [CommandStyle(Style.ScriptRunner)]
    public class UmiResults : Command
    {
        public override string EnglishName => nameof(UmiResults);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (UmiContext.Current == null)
            {
                // The ScriptRunner command style is what allows another command to be run from
                // here.
                RhinoApp.RunScript("Umi", false);
                if (UmiContext.Current == null) return Result.Cancel;
            }

            Panels.OpenPanel(typeof(ViewerControl));
            return Result.Success;
        }
    }
}

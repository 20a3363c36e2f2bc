/*
 * Opens the UMI panel on its Simulate tab, first running the Umi command if no UMI context exists.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Umi.RhinoMaster.Controls;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("14a09be7-afab-44e4-8858-9e15f7040aee")]
    [CommandStyle(Style.ScriptRunner)]
    public class UmiModules : Command
    {
        public override string EnglishName
        {
            get
            {
                return "UmiModules";
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // RunScript starts the Umi command, and the ScriptRunner style is what allows this
            // command to run another one. If the context is still null afterwards, the command
            // cancels without opening the panel.
            if (UmiContext.Current == null)
            {
                RhinoApp.RunScript("Umi", false);

                if (UmiContext.Current == null)
                {
                    return Result.Cancel;
                }
            }

            Panels.OpenPanel(typeof(UmiControl));
            UmiControl.SetActiveTab(UmiControl.Tab.Simulate);

            return Result.Success;
        }
    }
}

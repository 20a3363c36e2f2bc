/*
 * Opens the UMI panel on its Building Settings tab. It runs the Umi command first when no context
 * exists, and cancels if that still leaves none.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Umi.RhinoMaster.Controls;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("b2b32f40-57dd-435a-a5b4-75f72f120113")]
    [CommandStyle(Style.ScriptRunner)]
    public class UmiOpenBuildingSettings : Command
    {
        public override string EnglishName
        {
            get
            {
                return "UmiOpenBuildingSettings";
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (UmiContext.Current == null)
            {
                RhinoApp.RunScript("Umi", false);

                if (UmiContext.Current == null)
                {
                    return Result.Cancel;
                }
            }

            // The UmiModules and UmiOpenProjectSettings commands use this same guard-then-open
            // sequence for the Simulate and Site Info tabs.
            Panels.OpenPanel(typeof(UmiControl));
            UmiControl.SetActiveTab(UmiControl.Tab.BuildingSettings);

            return Result.Success;
        }
    }
}

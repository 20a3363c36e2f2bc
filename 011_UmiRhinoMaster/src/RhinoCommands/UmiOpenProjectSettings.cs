/*
 * Opens the UMI panel on its Site Info tab, first starting the Umi command if no context is
 * active.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Umi.RhinoMaster.Controls;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("50a658c2-7392-49c4-b40f-14db9939d6c9")]
    [CommandStyle(Style.ScriptRunner)]
    public class UmiOpenProjectSettings : Command
    {
        public override string EnglishName
        {
            get
            {
                return "UmiOpenProjectSettings";
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // If running Umi leaves UmiContext.Current null, the command cancels and the panel
            // stays closed.
            if (UmiContext.Current == null)
            {
                RhinoApp.RunScript("Umi", false);

                if (UmiContext.Current == null)
                {
                    return Result.Cancel;
                }
            }

            Panels.OpenPanel(typeof(UmiControl));
            UmiControl.SetActiveTab(UmiControl.Tab.SiteInfo);

            return Result.Success;
        }
    }
}

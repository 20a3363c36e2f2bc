/*
 * Rhino command that flips the shared energy display conduit between enabled and disabled and
 * prints the new state.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;


namespace Umi.Energy
{
    [System.Runtime.InteropServices.Guid("363AC157-03A2-4FA3-A52B-D472B4CF3A9E")]
    public class UmiToggleShoeboxDisplay : Command
    {
        public override string EnglishName
        {
            get { return "UmiToggleShoeboxDisplay"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (EnergyDisplayConduit.Instance.Enabled)
            {
                EnergyDisplayConduit.Instance.Enabled = false;
                RhinoApp.WriteLine($"umi energy shoebox display disabled.");
            }
            else
            {
                EnergyDisplayConduit.Instance.Enabled = true;
                RhinoApp.WriteLine($"umi energy shoebox display enabled.");
            }
            // Without this redraw, the active viewport keeps showing the old display state until
            // something else refreshes it.
            doc.Views.ActiveView.Redraw();
            return Result.Success;
        }
    }
}

/*
 * Turns off the shared mobility display conduit and redraws the active view.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.Runtime.InteropServices;

namespace Umi.Mobility.RhinoCommands
{
    [Guid("cbc11154-f305-4d3a-b259-b09a37d7d8d7")]
    public class UmiHideMobilityNetwork : Command
    {
        public override string EnglishName => "UmiHideMobilityNetwork";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            MobilityDisplayConduit.Instance.Enabled = false;
            // Without this redraw the network would stay on screen until the view next refreshes.
            doc.Views.ActiveView.Redraw();
            return Result.Success;
        }
    }
}

/*
 * Turns on the shared mobility display conduit and redraws the active view, so the network appears
 * at once. It undoes the hide command.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.Runtime.InteropServices;

namespace Umi.Mobility.RhinoCommands
{
    [Guid("aad4352e-2519-47a6-9f41-6db0774c8a2f")]
    public class UmiShowMobilityNetwork : Command
    {
        public override string EnglishName => "UmiShowMobilityNetwork";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            MobilityDisplayConduit.Instance.Enabled = true;
            doc.Views.ActiveView.Redraw();
            return Result.Success;
        }
    }
}

/*
 * Starts an energy simulation that does not run synchronously for the selected buildings among
 * those visible in the context, leaving the run and its result to the shared dispatcher.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("72C86293-61D9-4FCC-9859-A26094828170")]
    [CommandStyle(Style.ScriptRunner)]
    public class UmiSimulateEnergy : UmiCommand
    {
        public override string EnglishName => nameof(UmiSimulateEnergy);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            // A missing dispatcher throws instead of returning Failure, since this Run has no
            // catch.
            var simMgr = EnergySimulationDispatcher.Instance ?? throw new InvalidOperationException("UMI internal error: No energy simulation dispatcher set");
            var buildings = doc.GetSelectedBuildings(context.Buildings.Visible).ToList();
            return simMgr.Run(doc, context, buildings, mode, runSynchronously: false);
        }
    }
}

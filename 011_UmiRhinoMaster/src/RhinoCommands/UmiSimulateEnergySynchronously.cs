/*
 * Runs the energy simulation synchronously through the shared dispatcher. As a command it takes
 * the selected visible buildings, and the static overload takes any building list from other
 * callers. OLE alerts are turned off first, and a missing dispatcher throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("2A78560F-7E64-4097-818D-800645E09AF9")]
    public class UmiSimulateEnergySynchronously : UmiCommand
    {
        public static Result Run(RhinoDoc doc, UmiContext context, RunMode mode, IReadOnlyCollection<IUmiBuilding> buildings)
        {
            // Alerts are switched off before the dispatcher check and are not switched back on
            // here.
            HostUtils.DisplayOleAlerts(false);

            var manager = EnergySimulationDispatcher.Instance;
            if (manager == null) throw new InvalidOperationException("UMI internal error: No energy simulation dispatcher set");

            return manager.Run(doc, context, buildings, mode, runSynchronously: true);
        }

        public override string EnglishName => nameof(UmiSimulateEnergySynchronously);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            return Run(doc, context, mode, doc.GetSelectedBuildings(context.Buildings.Visible).ToList());
        }
    }
}

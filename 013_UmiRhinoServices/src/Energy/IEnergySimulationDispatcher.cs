/*
 * Runs energy simulations for a read-only set of buildings in a document and context under a Rhino
 * RunMode. It reports whether a run is in progress and whether cancellation can be or has been
 * requested. Dispose is a plain member, not IDisposable, so a using statement cannot call it
 * through this interface.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;

namespace Umi.RhinoServices.Energy
{
    internal interface IEnergySimulationDispatcher
    {
        Task CurrentSimulationTask { get; }

        bool IsCancellationRequestable { get; }

        bool IsCancellationRequested { get; }

        bool IsSimulationRunning { get; }

        event EventHandler<bool> CancellationRequestableChanged;

        void Dispose();

        void RequestCancellation();

        /// <summary>
        /// When runSynchronously is false, the run continues as CurrentSimulationTask.
        /// </summary>
        Result Run(RhinoDoc doc, UmiContext context, IReadOnlyCollection<IUmiBuilding> buildings, RunMode mode, bool runSynchronously);
    }
}

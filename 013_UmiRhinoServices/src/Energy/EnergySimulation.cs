/*
 * Binds one energy simulator to a fixed context and to shading and thermal boundary breps, so
 * callers choose only parallelism, progress and cancellation for each run. Both run methods pass
 * the stored inputs straight to the simulator. The Buildings, IsLastBatchInProgress and
 * SimulatorName properties read through to the context and the simulator.
 */
using System.Collections.Generic;
using System.Threading;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Progress;
using Rhino.Geometry;

namespace Umi.RhinoServices.Energy
{
    internal class EnergySimulation
    {
        private readonly UmiContext context;
        private readonly IReadOnlyCollection<Brep> thermalBoundaries;
        private readonly EnergySimulator simulator;
        private readonly IReadOnlyCollection<Brep> shading;

        public IEnumerable<IUmiBuilding> Buildings => context.Buildings.All;

        public bool IsLastBatchInProgress => simulator.IsLastBatchInProgress;

        public string SimulatorName => simulator.Name;

        public EnergySimulation(EnergySimulator simulator, UmiContext context, 
                                IReadOnlyCollection<Brep> shading, IReadOnlyCollection<Brep> thermalBoundaries)
        {
            this.context = context;
            this.thermalBoundaries = thermalBoundaries;
            this.simulator = simulator;
            this.shading = shading;
        }

        /// <summary>
        /// Returns the results of the whole run as a single array.
        /// </summary>
        public EnergySimulationResults[] Run(ParallelismSettings parallelism, IProgressReporter progress, CancellationToken ct) =>
            simulator.Simulate(context, shading, thermalBoundaries, parallelism, progress, ct);

        /// <summary>
        /// Yields one results array per subset, as returned by the simulator's SimulateInSubsets.
        /// </summary>
        public IEnumerable<EnergySimulationResults[]> RunInSubsets(ParallelismSettings parallelism, IProgressReporter progress, CancellationToken ct) =>
            simulator.SimulateInSubsets(context, shading, thermalBoundaries, parallelism, progress, ct);
    }
}

/*
 * Simulator for the case where no energy simulation is wanted. Simulate returns an empty array,
 * and the inherited SimulateInSubsets yields that single empty batch, so a run produces no
 * building results.
 */
using System.Collections.Generic;
using System.Threading;
using Rhino.Geometry;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Progress;

namespace Umi.RhinoServices.Energy
{
    /// <summary>
    /// Use this when the user selects "none" (i.e. for no energy simulation).
    /// </summary>
    internal class NullEnergySimulator : EnergySimulator
    {
        public static NullEnergySimulator Instance { get; } = new NullEnergySimulator();

        public override bool IsLastBatchInProgress => false;

        public override string Name => "None (disable energy simulation)";

        /// <summary>
        /// Any NullEnergySimulator equals any other and all share one hash code, so separate
        /// instances act as the same simulator in comparisons and hashed collections.
        /// </summary>
        public override bool Equals(object obj) => obj is NullEnergySimulator;

        public override int GetHashCode() => typeof(NullEnergySimulator).GetHashCode();

        public override EnergySimulationResults[] Simulate(
            UmiContext context,
            IEnumerable<Brep> shading,
            IEnumerable<Brep> thermalBoundaries,
            ParallelismSettings parallelismSettings,
            IProgressReporter progressReporter,
            CancellationToken token) =>
            new EnergySimulationResults[0];

        /// <summary>
        /// The operators ignore their operands, so == is true and != is false for any two values
        /// typed as NullEnergySimulator.
        /// </summary>
        public static bool operator ==(NullEnergySimulator simulator1, NullEnergySimulator simulator2) => true;
        public static bool operator !=(NullEnergySimulator simulator1, NullEnergySimulator simulator2) => false;
    }
}

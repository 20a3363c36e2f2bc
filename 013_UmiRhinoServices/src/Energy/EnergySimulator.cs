/*
 * Base type for energy simulation engines. Each subclass supplies a name and a Simulate method
 * that runs over a UMI context with shading and thermal-boundary geometry, and it may add its own
 * building validation rules. By default SimulateInSubsets yields a single batch holding the whole
 * Simulate result, so a simulator that does not split its work produces one checkpoint.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Progress;
using Umi.RhinoServices.Validation.Rules;

namespace Umi.RhinoServices.Energy
{
    public abstract class EnergySimulator
    {
        public abstract bool IsLastBatchInProgress { get; }

        public abstract string Name { get; }

        public abstract EnergySimulationResults[] Simulate(
            UmiContext buildings,
            IEnumerable<Brep> shading,
            IEnumerable<Brep> thermalBoundaries,
            ParallelismSettings parallelismSettings,
            IProgressReporter progressReporter,
            CancellationToken token);

        public virtual bool UsesWindows => true;

        /// <summary>
        /// Gets validation rules that are specific to this simulator.
        /// </summary>
        public virtual IEnumerable<IBuildingValidationRule> ValidationRules => Enumerable.Empty<IBuildingValidationRule>();

        public virtual IEnumerable<EnergySimulationResults[]> SimulateInSubsets(
            UmiContext buildings,
            IEnumerable<Brep> shading,
            IEnumerable<Brep> thermalBoundaries,
            ParallelismSettings parallelismSettings,
            IProgressReporter progressReporter,
            CancellationToken token)
        {
            // As an iterator, this runs Simulate only when the caller first advances the sequence,
            // not when the method is called.
            yield return Simulate(buildings, shading, thermalBoundaries, parallelismSettings, progressReporter, token);
        }

        public virtual void OnResultsPurged() { }

        /// <summary>
        /// A simulator prints as its name.
        /// </summary>
        public override string ToString() => Name;
    }
}

/*
 * Pairs a UMI context with a collection of per-building energy results for an event that reports
 * completed simulations; both values are fixed at construction.
 */
using System;
using System.Collections.Generic;
using Umi.RhinoServices.Context;

namespace Umi.RhinoServices.Energy
{
    public class EnergySimulationsCompletedEventArgs : EventArgs
    {
        public EnergySimulationsCompletedEventArgs(UmiContext context, IReadOnlyCollection<EnergySimulationResults> results)
        {
            Context = context;
            Results = results;
        }

        public UmiContext Context { get; }

        public IReadOnlyCollection<EnergySimulationResults> Results { get; }
    }
}

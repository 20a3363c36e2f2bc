/*
 * Pairs a Rhino command result with the per-building energy results it produced.
 */
using System.Collections.Generic;
using Rhino.Commands;

namespace Umi.RhinoServices.Energy
{
    public class EnergySimulationsResult
    {
        /// <summary>
        /// Used for runs that produced nothing, such as cancellation, failure or not starting, so
        /// callers get an empty collection rather than null.
        /// </summary>
        internal static EnergySimulationsResult FromCommandResult(Result commandResult) =>
            new EnergySimulationsResult(new EnergySimulationResults[0], commandResult);

        internal static EnergySimulationsResult Success(IReadOnlyCollection<EnergySimulationResults> buildingResults) =>
            new EnergySimulationsResult(buildingResults, Result.Success);

        public EnergySimulationsResult(IReadOnlyCollection<EnergySimulationResults> buildingResults, Result operationResult)
        {
            BuildingResults = buildingResults;
            CommandResult = operationResult;
        }

        public Result CommandResult { get; }

        public IReadOnlyCollection<EnergySimulationResults> BuildingResults { get; }
    }
}

/*
 * Outcome of preparing simulations: either a command result alone with an empty simulation array,
 * or Success with the prepared simulations.
 */
using Rhino.Commands;

namespace Umi.RhinoServices.Energy
{
    internal class SimulationPreparationResult
    {
        public SimulationPreparationResult(Result commandResult)
        {
            CommandResult = commandResult;
            // An empty array rather than null lets callers iterate Simulations without checking
            // the result first.
            Simulations = new EnergySimulation[0];
        }

        public SimulationPreparationResult(EnergySimulation[] simulations)
        {
            CommandResult = Result.Success;
            Simulations = simulations;
        }

        public Result CommandResult { get; }

        public EnergySimulation[] Simulations { get; }
    }
}

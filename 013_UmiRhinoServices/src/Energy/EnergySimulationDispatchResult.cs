using System.Linq;
using System.Threading.Tasks;
using Rhino.Commands;
using Umi.Core;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices.Energy
{
    /// <summary>
    /// The result of performing energy simulations prior to saving, such as to attach them to UmiObjects.
    /// </summary>
    public class EnergySimulationDispatchResult
    {
        /// <summary>
        /// Returned when energy simulations are not started.
        /// </summary>
        internal static EnergySimulationDispatchResult DidNotStart(Result commandResult) =>
            new EnergySimulationDispatchResult(commandResult, Task.FromResult(EnergySimulationsResult.FromCommandResult(commandResult)));

        /// <summary>
        /// Returned when energy simulations are started.
        /// </summary>
        internal static EnergySimulationDispatchResult Started(Task<EnergySimulationsResult> sim) =>
            new EnergySimulationDispatchResult(Result.Success, sim);

        /// <summary>
        /// DidNotStart results carry an already finished task, so awaiting SimulationTask never
        /// blocks for them.
        /// </summary>
        public EnergySimulationDispatchResult(Result preparationResult, Task<EnergySimulationsResult> simulationTask)
        {
            PreparationResult = preparationResult;
            SimulationTask = simulationTask;
        }

        public Result PreparationResult { get; }

        public Task<EnergySimulationsResult> SimulationTask { get; }

        /// <summary>
        /// Does nothing when preparation failed; a cancelled or failed run stores an empty list.
        /// </summary>
        public async Task SaveAfterSuccessfulRun(UmiContext saveUsing)
        {
            if (PreparationResult == Result.Success)
            {
                // ConfigureAwait(false) lets the synchronous Wait in Run avoid deadlocking on the
                // UI thread.
                var result = await SimulationTask.ConfigureAwait(false);
                saveUsing.StoreObjects(result.BuildingResults.Cast<IUmiObject>().ToList());
            }
        }
    }
}

/*
 * Prepares simulations for buildings in a context and document, interactively or not, returning a
 * SimulationPreparationResult. It also notifies simulators when results are purged.
 */
using System.Collections.Generic;
using Rhino;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;

namespace Umi.RhinoServices.Energy
{
    internal interface ISimulationPreparer
    {
        void NotifySimulatorsOfResultsPurge();

        SimulationPreparationResult PrepareSimulations(
            IReadOnlyCollection<IUmiBuilding> buildings,
            UmiContext context,
            RhinoDoc doc,
            bool interactive);
    }
}

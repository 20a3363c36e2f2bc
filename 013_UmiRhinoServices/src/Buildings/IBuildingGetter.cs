/*
 * Gets buildings from a prompted selection, which returns a Rhino Result paired with the resolved
 * array, or from a RhinoDoc's selection; both take the known buildings.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;

namespace Umi.RhinoServices.Buildings
{
    public interface IBuildingGetter
    {
        (Result result, IUmiBuilding[] resolvedBuildings)
            GetBuildingsFromPromptedSelection(IEnumerable<IUmiBuilding> knownBuildings, string prompt, bool acceptNothing);

        IEnumerable<IUmiBuilding> GetSelectedBuildings(RhinoDoc doc, IEnumerable<IUmiBuilding> knownBuildings);
    }
}

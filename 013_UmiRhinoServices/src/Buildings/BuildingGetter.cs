/*
 * Turns a Rhino object selection into the known UMI buildings it matches, either by prompting
 * through the facade for Breps or by reading the document's current selection.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using System.Collections.Generic;
using System.Linq;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoServices.Buildings
{
    public class BuildingGetter : IBuildingGetter
    {
        private readonly IRhinoFacade rhino;

        public BuildingGetter(IRhinoFacade rhino = null) {
            this.rhino = rhino ?? new RhinoFacade();
        }

        public (Result, IUmiBuilding[]) GetBuildingsFromPromptedSelection(IEnumerable<IUmiBuilding> knownBuildings, string prompt, bool acceptNothing) {
            Result result = rhino.GetMultipleObjects(prompt, acceptNothing, ObjectType.Brep, out ObjRef[] objRefs);

            // A non-success result gives an empty array, a successful result with null objRefs
            // gives every known building, and otherwise only known buildings whose Id matches a
            // picked object are kept, so picked objects that are not buildings are dropped.
            IUmiBuilding[] buildings = result != Rhino.Commands.Result.Success ? new IUmiBuilding[0]
                : objRefs == null ? knownBuildings.ToArray()
                : objRefs.Join(knownBuildings, o => o.ObjectId, b => b.Id, (_, b) => b).ToArray();

            return (result, buildings);
        }

        public IEnumerable<IUmiBuilding> GetSelectedBuildings(RhinoDoc doc, IEnumerable<IUmiBuilding> knownBuildings) {
            return doc.GetSelectedBuildings(knownBuildings);
        }
    }
}

using Rhino.Geometry;
using Umi.RhinoServices;

namespace Umi.RhinoServices
{
    // This class is an RhinoCommon-based implementation of an IBuildingGeometryProvider.
    // It will serve building geometries from the current Rhino document.

    class BuildingGeometryProvider : IBuildingGeometryProvider
    {
        /// <summary>
        /// Reads from whatever document is active at call time, not a fixed one, so results follow
        /// the user's current document.
        /// </summary>
        public GeometryBase TryGetGeometry(System.Guid id)
        {
            var doc = Rhino.RhinoDoc.ActiveDoc;
            var rhObj = doc.Objects.Find(id);

            // Yields null when no object has this id, such as after it was deleted.
            return rhObj?.Geometry;
        }
    }
}

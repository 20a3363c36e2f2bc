/*
 * Collects the document's site shading and thermal-boundary objects as Brep arrays. Any object
 * whose geometry has no Brep form, or whose conversion gives null, is dropped.
 */
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster.Energy
{
    public class ContextGeometryGatherer : IContextGeometryGatherer
    {
        /// <summary>
        /// Returns null rather than throwing when the geometry cannot be represented as a Brep. The
        /// two queries filter these nulls out.
        /// </summary>
        public Brep AsBrep(GeometryBase geometry) =>
            !geometry.HasBrepForm ? null : Brep.TryConvertBrep(geometry);

        public Brep[] Shading(RhinoDoc doc) => doc.UmiSite().Shading(true)
            .Select(o => AsBrep(o.Geometry))
            .Where(b => b is not null)
            .Select(b => b)
            .ToArray();

        public Brep[] ThermalBoundaries(RhinoDoc doc) => doc.UmiSite().ThermalBoundaries(true)
            .Select(o => AsBrep(o.Geometry))
            .Where(b => b is not null)
            .Select(b => b)
            .ToArray();
    }
}

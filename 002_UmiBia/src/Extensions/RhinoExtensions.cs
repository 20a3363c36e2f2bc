/*
 * Lazily gathers the site's shading objects that have a brep form. Objects whose conversion
 * returns null are dropped rather than passed on.
 */
using Rhino;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Umi.RhinoServices.Extensions;

namespace Umi.Bia.Extensions
{
    public static class RhinoExtensions
    {
        public static IEnumerable<Brep> ShadingBreps(this RhinoDoc doc)
        {
            return Umi.RhinoServices.Extensions.RhinoExtensions.UmiSite(doc).Shading(true)
                .Where(o => o.Geometry.HasBrepForm)
                .Select(o => Brep.TryConvertBrep(o.Geometry))
                .Where(b => b != null);
        }
    }
}

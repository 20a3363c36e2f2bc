/*
 * Returns a Brep as is, converts an Extrusion, and gives null otherwise.
 */
using Rhino.Geometry;

namespace Umi.Mobility;

static class GeometryUtil
{
  public static Brep? GetBrepGeometry(GeometryBase geom) =>
    (geom is Brep brep) ? brep : (geom is Extrusion e) ? e.ToBrep() : null;
}

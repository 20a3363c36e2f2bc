/*
 * Gathers shading and thermal-boundary Breps from a document and converts geometry to a Brep.
 */
using Rhino;
using Rhino.Geometry;

namespace Umi.RhinoServices.Energy
{
    internal interface IContextGeometryGatherer
    {
        Brep AsBrep(GeometryBase geometry);
        Brep[] Shading(RhinoDoc doc);
        Brep[] ThermalBoundaries(RhinoDoc doc);
    }
}

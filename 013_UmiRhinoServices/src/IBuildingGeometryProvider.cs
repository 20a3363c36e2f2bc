/*
 * Returns the geometry for a building id as a GeometryBase.
 */
using System;
using Rhino.Geometry;

namespace Umi.RhinoServices
{
    internal interface IBuildingGeometryProvider
    {
        GeometryBase TryGetGeometry(Guid id);
    }
}

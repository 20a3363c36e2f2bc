using Rhino.Geometry;

namespace Umi.Daylight.RadiusFiltering;

/// <summary>
/// Decides which scene geometry is near enough to the simulated buildings to be part of their
/// scene: geometry whose bounding box meets a building's box grown by Radius on every side.
/// </summary>
public class RadiusFilter
{
    public static RadiusFilter Instance { get; } = new RadiusFilter();

    public double Radius { get; set; }

    /// <summary>
    /// The boxes are taken now and the radius is read now, so later changes don't alter the
    /// predicate.
    /// </summary>
    public Func<GeometryBase, bool> CreateClosenessPredicate(IEnumerable<GeometryBase> geometries)
    {
        var boxes = geometries.Select(Grow).ToList();
        return g => boxes.Any(b => BoundingBox.Intersection(b, g.GetBoundingBox(true)).IsValid);
    }

    internal BoundingBox Grow(GeometryBase geometry)
    {
        var box = geometry.GetBoundingBox(true);
        box.Inflate(Radius, Radius, Radius);
        return box;
    }
}

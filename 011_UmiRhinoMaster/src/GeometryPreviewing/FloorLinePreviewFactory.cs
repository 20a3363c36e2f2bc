/*
 * Builds floor-line previews by slicing a building's Brep with horizontal planes spaced one
 * floor-to-floor distance apart, starting at the bottom of its bounding box. Each intersection
 * curve becomes a FloorLinePreview with the factory's current color and thickness.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class FloorLinePreviewFactory
    {
        public Color Color { get; set; }
        public int Thickness { get; set; } = 2;

        public IEnumerable<IPreview> CreatePreviews(PreviewGenerationInfo info)
        {
            if (info.Geometry is null || !info.FloorToFloorDistance.HasValue)
                return Enumerable.Empty<IPreview>();
            var bbox = info.Geometry.GetBoundingBox(false);
            var totalHeight = bbox.Max.Z - bbox.Min.Z;
            // Example: a 10 m tall solid with 3 m floors gives ceil(3.33) = 4 planes, at 0, 3, 6
            // and 9 m above the base.
            var floorCount = (int) System.Math.Ceiling(totalHeight / info.FloorToFloorDistance.Value);

            // The sequence is lazy: the planes are intersected only when the caller enumerates it.
            // The source Brep must therefore still be alive at that point.
            return Enumerable.Range(0, floorCount)
                .SelectMany(i =>
                {
                    var testPlane = new Rhino.Geometry.Plane(bbox.Min with {Z = bbox.Min.Z + i * info.FloorToFloorDistance.Value},
                        Rhino.Geometry.Vector3d.ZAxis);
                    // A failed intersection adds no curves for that floor instead of failing the
                    // whole building. 0.01 is the intersection tolerance.
                    return Rhino.Geometry.Intersect.Intersection.BrepPlane(info.Geometry, testPlane, 0.01,
                        out var curves, out _)
                        ? curves
                        : Enumerable.Empty<Rhino.Geometry.Curve>();
                }).Select(curve => new FloorLinePreview(curve, Color, Thickness));
        }
    }
}

/*
 * A floor-line preview that draws its curve with a fixed color and thickness. Disposing the
 * preview disposes the curve, which BuildingFeatureConduit does when a building's previews are
 * removed.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    internal class FloorLinePreview : IPreview
    {
        public FloorLinePreview(Curve geometry, Color color, int thickness)
        {
            Geometry = geometry;
            Color = color;
            Thickness = thickness;
        }

        public Curve Geometry { get; }
        public Color Color { get; }
        public int Thickness { get; }

        public void Dispose()
        {
            Geometry.Dispose();
        }

        public void Draw(DrawEventArgs e)
        {
            e.Display.DrawCurve(Geometry, Color, Thickness);
        }
    }
}

/*
 * A window preview that draws its Brep shaded with a display material. Disposing the preview
 * disposes the Brep.
 */
using Rhino.Display;
using Rhino.Geometry;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    internal class WindowPreview : IPreview
    {
        public WindowPreview(Brep geometry, DisplayMaterial material)
        {
            Geometry = geometry;
            Material = material;
        }

        public Brep Geometry { get; }
        public DisplayMaterial Material { get; }

        public void Dispose()
        {
            Geometry.Dispose();
        }

        public void Draw(DrawEventArgs e)
        {
            e.Display.DrawBrepShaded(Geometry, Material);
        }
    }
}

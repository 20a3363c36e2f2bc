// Stand-in for RhinoCommon (the Rhino host): views, viewports and display conduits; nothing is drawn.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class RhinoView
    {
        public RhinoViewport ActiveViewport { get; } = new();
        /// <summary>
        /// Nothing is redrawn here, whereas Rhino redraws the view.
        /// </summary>
        public void Redraw() { }
    }

    public class RhinoViewport
    {
        /// <summary>
        /// The viewport is left as it is and only the box's validity is returned, whereas Rhino
        /// zooms the viewport to the box.
        /// </summary>
        public bool ZoomBoundingBox(BoundingBox box) => box.IsValid;
    }

    public enum PointStyle { RoundActivePoint = 4, VariableDot = 5 }

    public class DisplayMaterial : IDisposable
    {
        public Color Diffuse { get; set; } = Color.White;
        public Color Emission { get; set; } = Color.Black;
        public double Transparency { get; set; }
        public void Dispose() { }
    }

    public class DisplayPipeline
    {
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) { }
        public void DrawLineArrow(Line line, Color color, int thickness, double size) { }
        public void DrawCurve(Curve curve, Color color, int thickness) { }
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) { }
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) { }
    }

    public class DrawEventArgs : EventArgs
    {
        public DisplayPipeline Display { get; } = new();
        public RhinoDoc RhinoDoc => Rhino.RhinoDoc.ActiveDoc;
    }

    public class CullObjectEventArgs : EventArgs
    {
        public DocObjects.RhinoObject RhinoObject { get; internal set; }
        public bool CullObject { get; set; }
    }

    /// <summary>Holds its Enabled state; the host never draws, so the overrides are not called.</summary>
    public abstract class DisplayConduit
    {
        public bool Enabled { get; set; }
        protected virtual void PostDrawObjects(DrawEventArgs e) { }
        protected virtual void DrawForeground(DrawEventArgs e) { }
        protected virtual void ObjectCulling(CullObjectEventArgs e) { }
    }
}

// Stand-in for Grasshopper (the component host): the attribute and canvas types components name; nothing is drawn here.
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI.Canvas
{
    public class GH_Canvas { }
    public enum GH_CanvasChannel { Objects }
    public enum GH_Palette { Black }
    public enum GH_ObjectResponse { Ignore, Handled }

    public sealed class GH_Capsule : IDisposable
    {
        public static GH_Capsule CreateTextCapsule(Rectangle box, Rectangle textBox, GH_Palette palette, string text, int radius, int highlight) => new();
        public void Render(Graphics graphics, bool selected, bool locked, bool hidden) { }
        public void Dispose() { }
    }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public MouseButtons Button { get; }
        public Point CanvasLocation { get; }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    /// <summary>Where a component sits on the canvas and how it answers the mouse.</summary>
    public class GH_ComponentAttributes
    {
        public GH_ComponentAttributes(GH_Component owner) { Owner = owner; }
        public GH_Component Owner { get; }
        public RectangleF Bounds { get; set; }
        public bool Selected { get; set; }

        /// <summary>The body: one 20 px row per input or output, whichever side has more.</summary>
        protected virtual void Layout() => Bounds = new RectangleF(Bounds.Location, new SizeF(100, 20 * Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count))));
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }
        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }
}

/*
 * Extends a Grasshopper component's attributes so that the body shows an icon and a 22-pixel strip
 * added below it holds a list of child controls. Layout grows the bounds first and then has each
 * child recompute its position, so children read the strip's new corner. Render draws the icon and
 * the children only on the Objects channel. A mouse-down goes to the children in list order before
 * the base attributes see it.
 */
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace UrbanDaylight
{
    /// <summary>
    /// Component attributes that show ComponentImage on the body and add a 22 px strip below it
    /// for child controls; gLocation is the strip's corner, and clicks go to the children first.
    /// </summary>
    public class UD_UICapsule2 : GH_ComponentAttributes, UD_IControl
    {
        public UD_UICapsule2(GH_Component owner) : base(owner) { }

        public Bitmap ComponentImage { get; set; }
        public List<UD_Control> gChildren { get; } = new List<UD_Control>();
        /// <summary>
        /// Top-left corner of the strip, 22 px above the bottom of the enlarged bounds, so it
        /// follows the height that Layout adds.
        /// </summary>
        public PointF gLocation => new PointF(Bounds.X, Bounds.Bottom - 22);
        public GH_ComponentAttributes RootAttributes => this;
        public IGH_Component RootComponent => Owner;

        public void ExpireDisplay() => Owner.OnDisplayExpired(true);

        protected override void Layout()
        {
            base.Layout();
            // The 22 px added here must match the 22 used in gLocation and Render. Children update
            // only after this line, so they see the grown bounds.
            Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + 22);
            foreach (UD_Control c in gChildren) c.UpdateGLocation();
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Objects) return;
            if (ComponentImage != null)
                graphics.DrawImage(ComponentImage, Bounds.X + (Bounds.Width - 24) / 2, Bounds.Y + (Bounds.Height - 22 - 24) / 2, 24, 24);
            foreach (UD_Control c in gChildren) c.DrawMe(canvas, graphics);
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // The first child that reports Handled ends the loop, so earlier children take
            // precedence and the base attributes never get that click.
            foreach (UD_Control c in gChildren)
                if (c.RespondToMouseDown(sender, e) == GH_ObjectResponse.Handled) return GH_ObjectResponse.Handled;
            return base.RespondToMouseDown(sender, e);
        }
    }
}

/*
 * Adds a clickable button strip below a Grasshopper component. Layout enlarges the component's
 * bounds and records the button rectangle. Render draws a capsule labelled btnText there, and a
 * left click inside it raises MouseDownEvent. ButtonBounds is set only in Layout, so drawing and
 * hit testing depend on Layout having run first.
 */
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;

namespace Shoeboxer
{
    public class CustomAttributes_1Btn : GH_ComponentAttributes
    {
        public CustomAttributes_1Btn(GH_Component owner) : base(owner) { }

        public string btnText = "Settings";

        protected override void Layout()
        {
            base.Layout();

            Rectangle rec0 = GH_Convert.ToRectangle(Bounds);
            // Example: base bounds at Y 0 with height 100 become height 122. The button strip then
            // starts at Y 100, and the -2 inflate shrinks it to Y 102, height 18, inset 2 on each
            // side.
            rec0.Height += 22;

            Rectangle rec1 = rec0;
            rec1.Y = rec1.Bottom - 22;
            rec1.Height = 22;
            rec1.Inflate(-2, -2);

            Bounds = rec0;
            ButtonBounds = rec1;
        }

        private Rectangle ButtonBounds { get; set; }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            if (channel == GH_CanvasChannel.Objects)
            {
                GH_Capsule button = GH_Capsule.CreateTextCapsule(ButtonBounds, ButtonBounds, GH_Palette.Black, btnText, 2, 0);

                // Passing Selected and Owner.Locked makes the button's look follow the component's
                // state.
                button.Render(graphics, Selected, Owner.Locked, false);

                button.Dispose();
            }
        }

        #region (legacy) Click Behavour
        public delegate void Button_Handler(object sender);
        public event Button_Handler MouseDownEvent;

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (ButtonBounds.Contains(e.CanvasLocation))
                {
                    // With no subscriber the click is not consumed and falls through to the base
                    // handler, so normal selection and dragging still work.
                    if (MouseDownEvent != null)
                    {
                        MouseDownEvent(this);
                        return GH_ObjectResponse.Handled;
                    }
                }
            }
            return base.RespondToMouseDown(sender, e);
        }
        #endregion
    }
}

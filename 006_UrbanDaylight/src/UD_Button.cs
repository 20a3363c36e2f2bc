/*
 * Defines two clickable canvas controls built on UD_Control. Each draws a filled rectangle with
 * its label and raises MouseDownEvent on a left click inside its global bounds. They differ only
 * in font weight and label color.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Security.Permissions;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;


using Rhino.Geometry;
using Rhino;
using Rhino.Display;




namespace UrbanDaylight
{
    public class UD_Button : UD_Control
    {
        public String Text = "";
        public static Font AtFont = new System.Drawing.Font("Courier New", 8, FontStyle.Regular);
        public UD_Button(String _text, UD_IControl _parent, float _lX, float _lY, float _w, float _h)
            :
            base(_parent, _lX, _lY, _w, _h)
        {
            Text = _text;
        }

        //Event
        public event UD_Button_Handler MouseDownEvent;
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // A click counts only when it lands inside the global bounds, uses the left button and
            // has a subscriber. All other clicks return Ignore so the canvas keeps handling them.
            if (_gBounds.Contains(e.CanvasLocation) && MouseDownEvent != null)
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    MouseDownEvent(this);
                    return GH_ObjectResponse.Handled;
                }
            return GH_ObjectResponse.Ignore;
        }


        public override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics)
        {
            // Fills the control area with its color c and draws the label from the top-left corner
            // in white.
            graphics.FillRectangle(new System.Drawing.SolidBrush(c), _gBounds);
            graphics.DrawString(Text, AtFont, new System.Drawing.SolidBrush(Color.White), new PointF(_gBounds.X, _gBounds.Y));
        }


    }
    public class UD_Button_SOLVE : UD_Control
    {
        public String Text = "";
        /// <summary>
        /// Same as UD_Button, but the label is bold and red.
        /// </summary>
        public static Font AtFont = new System.Drawing.Font("Courier New", 8, FontStyle.Bold);
        public UD_Button_SOLVE(String _text, UD_IControl _parent, float _lX, float _lY, float _w, float _h)
            :
            base(_parent, _lX, _lY, _w, _h)
        {
            Text = _text;
        }

        //Event
        public event UD_Button_Handler MouseDownEvent;
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (_gBounds.Contains(e.CanvasLocation) && MouseDownEvent != null)
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    MouseDownEvent(this);
                    return GH_ObjectResponse.Handled;
                }
            return GH_ObjectResponse.Ignore;
        }


        public override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics)
        {
            graphics.FillRectangle(new System.Drawing.SolidBrush(c), _gBounds);
            graphics.DrawString(Text, AtFont, new System.Drawing.SolidBrush(Color.Red), new PointF(_gBounds.X, _gBounds.Y));
        }

    }
}

/*
 * Paints a horizontal legend bar with the same three colors as the building falsecoloring. The
 * panel draws itself, and double buffering keeps it from flickering when it is resized or
 * repainted.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Umi.Energy
{
    public class ColorScaleBar : Panel
    {
        public ColorScaleBar()
        {
            SetStyle(ControlStyles.UserPaint, true);
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var rect = new Rectangle(0, 0, Width, Height);
			// The angle of 0 runs the gradient left to right across the whole panel. The two black
			// end colors are replaced by the interpolation colors set below.
			var thecolor = new LinearGradientBrush(rect, Color.Black, Color.Black, 0f);
			
			var colors = new ColorBlend();
            // The stops run from 0 to 1 across the width. The two middle stops have the same
            // color, so a flat band covers 45% to 55% of the bar.
            colors.Positions = new[] { 0, 0.45f, 0.55f, 1 };
			colors.Colors = new Color[]{ Color.FromArgb(255,0, 109, 255), Color.FromArgb(255,255, 255, 0), Color.FromArgb(255,255, 255, 00), Color.FromArgb(255,255, 00, 55) };
			thecolor.InterpolationColors = colors;
            e.Graphics.FillRectangle(thecolor, rect);
        }

        public void AddMarks(List<double> relpos)
        {
            foreach (var pos in relpos)
            {
            }
        }
    }
}

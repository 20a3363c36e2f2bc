/*
 * Replaces the default progress bar painting with a themed track and a vertical
 * ForeColor-to-BackColor gradient fill, inset 2 pixels from each edge.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Umi.Energy
{
    public class ProgressBarEx : ProgressBar
    {
        public ProgressBarEx()
        {
            SetStyle(ControlStyles.UserPaint, true);
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var rect = new Rectangle(0, 0, Width, Height);

            if (ProgressBarRenderer.IsSupported)
            {
                ProgressBarRenderer.DrawHorizontalBar(e.Graphics, rect);
            }
            // The fill is the Value/Maximum fraction of the width minus 4 for the inset. For
            // example, width 200, Value 50 and Maximum 100 give 96. A fill of zero size returns
            // early, since the gradient brush needs a non-empty rectangle.
            rect.Width = (int)(rect.Width * ((double)Value / Maximum)) - 4;
            rect.Height -= 4;
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            var linearGradientBrush = new LinearGradientBrush(rect, ForeColor, BackColor, LinearGradientMode.Vertical);
            e.Graphics.FillRectangle(linearGradientBrush, 2, 2, rect.Width, rect.Height);
        }
    }
}

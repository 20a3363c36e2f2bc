/*
 * Draws the themed empty track when visual styles allow, then a vertical gradient fill inset two
 * pixels and sized by Value over Maximum.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EmbodiedUmi
{
    /// <summary>
    /// Progress bar filled with a vertical gradient from ForeColor to BackColor.
    /// </summary>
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
            if (ProgressBarRenderer.IsSupported) ProgressBarRenderer.DrawHorizontalBar(e.Graphics, rect);
            // For example, Width 200, Value 50 and Maximum 100 give 100 - 4 = 96 pixels of fill.
            rect.Width = (int)(rect.Width * ((double)Value / Maximum)) - 4;
            rect.Height -= 4;
            // Low progress leaves no positive size to fill.
            if (rect.Width <= 0 || rect.Height <= 0) return;
            using var brush = new LinearGradientBrush(rect, ForeColor, BackColor, LinearGradientMode.Vertical);
            e.Graphics.FillRectangle(brush, 2, 2, rect.Width, rect.Height);
        }
    }
}

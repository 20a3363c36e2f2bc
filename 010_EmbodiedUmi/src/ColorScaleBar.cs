using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EmbodiedUmi
{
    /// <summary>
    /// Legend of the falsecolor scale: EVisualizationManager's colours from the Min box (left) to the Max box (right).
    /// </summary>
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
            if (rect.Width <= 0 || rect.Height <= 0) return;
            using var brush = new LinearGradientBrush(rect, Color.Black, Color.Black, 0f);
            brush.InterpolationColors = new ColorBlend { Positions = new[] { 0, 0.5f, 1 }, Colors = EVisualizationManager.Scale };
            e.Graphics.FillRectangle(brush, rect);
        }
    }
}

/*
 * Paints its whole area as a horizontal gradient, red at the left edge, yellow at the middle and
 * green at the right edge. Double buffering is turned on in the constructor so each repaint is
 * composed off-screen before it is shown.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Umi.Mobility
{
    public class ColorScaleBar : Panel
    {
        #region Constructors

        public ColorScaleBar()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.DoubleBuffered = true;
        }

        #endregion

        #region Methods

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);

            var brush = new LinearGradientBrush(rect, Color.Black, Color.Black, 0, false);

            // The brush's own start and end colours are overridden by this blend, so only the
            // three stops below set the colours.
            brush.InterpolationColors = new ColorBlend()
            {
                Positions = new float[] { 0, 0.5f, 1 },
                Colors = new Color[] { Color.Red, Color.Yellow, Color.Green }
            };

            e.Graphics.FillRectangle(brush, rect);
        }

        public void AddMarks(List<double> relpos)
        {
            foreach (var val in relpos)
            {
                Rectangle rect = new Rectangle(0, 0, 5, this.Height);
            }
        }

        #endregion
    }
}

/*
 * Draws a progress bar with a diagonal gradient fill from the bar's ForeColor to its BackColor.
 * The fill is drawn over the system bar frame, inset by 2 pixels on each side.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Umi.Mobility
{
	public class ProgressBarEx : ProgressBar
	{
		public ProgressBarEx()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.DoubleBuffered = true;
		}

		/// <summary>
		/// The fill width is the share Value/Maximum of the control width, less 4 pixels. For
		/// example, width 200, Value 50 and Maximum 100 give 100 − 4 = 96 pixels. The height is
		/// also reduced by 4, and the fill is drawn at (2,2). If either size comes out zero or
		/// negative, only the frame is painted.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			LinearGradientBrush brush = null;
			Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);

			if (ProgressBarRenderer.IsSupported)
				ProgressBarRenderer.DrawHorizontalBar(e.Graphics, rect);

			// set brush and progress bar area
			rect.Width = (int)(rect.Width * ((double)Value / Maximum)) - 4;
			rect.Height = rect.Height - 4;
			if (rect.Width <= 0 || rect.Height <= 0)
				return;

			brush = new LinearGradientBrush(rect, this.ForeColor, this.BackColor, LinearGradientMode.ForwardDiagonal);

			e.Graphics.FillRectangle(brush, 2, 2, rect.Width, rect.Height);
		}
	}
}

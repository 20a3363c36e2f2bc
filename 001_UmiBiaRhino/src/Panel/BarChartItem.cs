/*
 * Immutable data for one vertical bar in a chart: a frozen fill brush, a label, its height and
 * width, and its horizontal position X.
 */
using System.Windows.Media;

namespace Umi.Bia.Rhino.Panel
{
    public class BarChartItem
    {
        public BarChartItem(Color color, double height, double width, double x, string label)
        {
            Color = new SolidColorBrush(color);
            // Freezing makes the brush read-only, so it can be shared across threads.
            Color.Freeze();
            Label = label;
            Height = height;
            Width = width;
            X = x;
        }

        public Brush Color { get; }
        public string Label { get; }
        public double Height { get; }
        public double Width { get; }
        public double X { get; }
    }
}

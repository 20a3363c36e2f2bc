/*
 * Immutable data for one stacked horizontal bar item, with the same fields as
 * HorizontalBarChartItem but positioned by a horizontal offset X instead of Y.
 */
using System.Windows;
using System.Windows.Media;

namespace Umi.Bia.Rhino.Panel
{
    public class HorizontalBarStackedChartItem
    {
        public HorizontalBarStackedChartItem(Color color, double height, double width, double x, string label)
        {
            Color = new SolidColorBrush(color);
            // Frozen so the brush is read-only and usable from any thread.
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

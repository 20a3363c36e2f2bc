/*
 * Immutable data for one horizontal bar: a frozen fill brush, a label, its height and width, and
 * its vertical position Y.
 */
using System.Windows;
using System.Windows.Media;

namespace Umi.Bia.Rhino.Panel
{
    public class HorizontalBarChartItem
    {
        public HorizontalBarChartItem(Color color, double height, double width, double y, string label)
        {
            Color = new SolidColorBrush(color);
            // Frozen so the brush cannot change after construction and can be used from any
            // thread.
            Color.Freeze();
            Label = label;
            Height = height;
            Width = width;
            Y = y;
        }

        public Brush Color { get; }
        public string Label { get; }
        public double Height { get; }
        public double Width { get; }
        public double Y { get; }
    }
}

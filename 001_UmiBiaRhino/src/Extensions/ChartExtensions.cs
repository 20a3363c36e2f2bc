using System;
using System.Collections.Generic;
using System.Linq;
using Umi.Bia.Rhino.Panel;

namespace Umi.Bia.Rhino.Extensions
{
    public static class ChartExtensions
    {
        /// <summary>
        /// One bar per item, side by side from x = 0; the largest value is tallestBarHeight high. Values that are not
        /// positive or not finite give no bar.
        /// </summary>
        public static IEnumerable<BarChartItem> ChartBars<T>(this T[] items, Func<T, double> value, Func<T, System.Drawing.Color> color,
            Func<T, string> label, double tallestBarHeight, double barWidth, double barSeparation)
        {
            var max = Max(items, value);
            return items.Select((item, i) => new BarChartItem(ToMedia(color(item)), Scale(value(item), max, tallestBarHeight), barWidth, i * (barWidth + barSeparation), label(item)));
        }

        /// <summary>
        /// As ChartBars, turned on its side: bars barWidth thick, stacked from y = 0, the largest tallestBarHeight long.
        /// </summary>
        public static IEnumerable<HorizontalBarChartItem> HorizontalChartBars<T>(this T[] items, Func<T, double> value, Func<T, System.Drawing.Color> color,
            Func<T, string> label, double tallestBarHeight, double barWidth, double barSeparation)
        {
            var max = Max(items, value);
            return items.Select((item, i) => new HorizontalBarChartItem(ToMedia(color(item)), barWidth, Scale(value(item), max, tallestBarHeight), i * (barWidth + barSeparation), label(item)));
        }

        private static double Max<T>(T[] items, Func<T, double> value) => items.Select(value).Where(IsBar).DefaultIfEmpty(0).Max();

        private static bool IsBar(double v) => v > 0 && !double.IsInfinity(v);

        private static double Scale(double v, double max, double tallest) => IsBar(v) ? v / max * tallest : 0;

        private static System.Windows.Media.Color ToMedia(System.Drawing.Color c) => System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
    }
}

/*
 * Fills a WinForms chart from per-object result data and returns a ChartRenderResult carrying a
 * data exporter. Two line modes plot series data: LinesSeparate draws one line per object per
 * metric, and LinesSummed adds each object's metrics into a single line. Two scatter modes reduce
 * each series to its sum: ScatterMatched plots an x metric against each y metric, and
 * ScatterSorted ranks one metric in ascending order. Every mode looks up o.Data by metric
 * Identifier and optionally divides by floor area and occupancy. Every mode also writes to
 * ChartAreas[0], so the chart must already contain a chart area.
 */
using Rhino;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using Umi.RhinoMaster.Properties;

namespace Umi.RhinoMaster.Viewer
{
    internal static class Generate
    {
        #region Generate Charts

        /// <summary>
        /// Picks a colour by lowercasing the name and returning the value of the first map key it
        /// contains. For example, "Heating Load" contains "heat" and gets DarkRed. A name that
        /// matches no key gets Black.
        /// </summary>
        private static Color InferColor(string metricName)
        {
            var colorMap = new Dictionary<string, Color>
            {
                { "heat", Color.DarkRed },
                { "hot", Color.DarkRed },
                { "cool", Color.DarkBlue },
                { "cold", Color.DarkBlue},
                { "chill", Color.DarkBlue },
                { "light", Color.Gold },
                { "solar", Color.Gold },
            };
            var lower = metricName.ToLower();
            foreach (var kvp in colorMap)
            {
                if (lower.Contains(kvp.Key))
                    return kvp.Value;
            }
            return Color.Black;
        }

        /// <summary>
        /// Builds one line series for each (metric, object) pair, coloured by the metric's name. If
        /// any metric is disabled, the whole chart returns NoData rather than skipping that metric.
        /// </summary>
        public static ChartRenderResult LinesSeparate(
            Chart c,
            IEnumerable<ObjectResults> objects,
            IEnumerable<MetricSettingsSeries> metrics)
        {
            if (metrics == null ||
                !metrics.Any() ||
                metrics.Any(m => !m.IsEnabled) ||
                !objects.Any())
                return ChartRenderResult.NoData();

            var protoMetric = metrics.First();
            // The x positions and axis range for every series follow the first metric's resolution
            // only.
            var isHourly = protoMetric.Resolution == MetricResolution.Hourly;

            // Builds a tooltip creator for each point, labelling the x value with the metric's own
            // resolution word, e.g. "Month 3".
            Func<ObjectResults, MetricSettingsSeries, DataPointTag.ToolTipCreator> toolTipFactory = (o, m) =>
            {
                var time = m.Resolution == MetricResolution.Daily ? "Day" :
                    m.Resolution == MetricResolution.Hourly ? "Hour" :
                    m.Resolution == MetricResolution.Monthly ? "Month" :
                    m.Resolution == MetricResolution.Yearly ? "Year" :
                    "time";
                return (x, y) => $"{o.Identifier}\n{m.DisplayName}\n{time} {x}\n{y:G3} {m.Units}";
            };

            var seriesList = new List<Series>();
            foreach (var m in metrics)
            {
                var color = InferColor(m.Name);
                foreach (var o in objects)
                {
                    IList<double> series;
                    // A metric missing from an object's data throws an ArgumentException instead
                    // of being skipped.
                    if (!o.Data.TryGetValue(m.Identifier, out series))
                        throw new ArgumentException(
                            $"Object '{o.Identifier}' does not have stored data for metric '{m.Name}");

                    var s = new Series { ChartType = SeriesChartType.Line, Color = color, Tag = new SeriesTag(o.Id, o.Identifier, m.Resolution, m.DisplayName, m.Units) };

                    // Both flags multiply into one divisor, e.g. area 200 and occupancy 10 give
                    // 2000. A null area or occupancy becomes 0, so the double division yields
                    // infinity or NaN rather than throwing.
                    var divisor = 1.0;
                    if (m.IsNormalizedByFloorArea)
                        divisor *= o.Area.GetValueOrDefault();
                    if (m.IsNormalizedByOccupancy)
                        divisor *= o.Occupancy.GetValueOrDefault();

                    for (int i = 0; i < series.Count; i++)
                    {
                        var value = (series[i] / divisor);

                        // Hourly points are 0-based, so 8760 hours run from 0 to 8759. Other
                        // resolutions are 1-based, so 12 months run from 1 to 12.
                        var p = new DataPoint(isHourly ? i : i + 1, value)
                        {
                            Tag = new DataPointTag(o.Id, toolTipFactory(o, m))
                        };
                        s.Points.Add(p);
                    }
                    seriesList.Add(s);
                }
            }
            // The exporter is built before the size check, so an oversized dataset can still be
            // exported.
            var dataExporter = DataExporterFactory.CreateLineDataExporter(seriesList);
            // The limit counts points across all series together. Two objects with 365 daily
            // values give 730 points and render, but one hourly year of 8760 points does not.
            // Series are added to the chart only after this check.
            if (seriesList.Sum(s => s.Points.Count) >= 8760)
                return ChartRenderResult.DatasetNotRenderable(dataExporter,
                    "There are too many data points to render (they are still exportable)");
            foreach (var s in seriesList)
                c.Series.Add(s);

            // Takes the longest series already on the chart, including any added before this call,
            // to set the x range.
            var len = c.Series.Select(s => s.Points.Count).Max();
            c.ChartAreas[0].AxisX.Minimum = (isHourly ? 0 : 1);
            c.ChartAreas[0].AxisX.Maximum = (isHourly ? len - 1 : len);
            c.ChartAreas[0].AxisX.LabelStyle.Format = "{F0}";
            c.ChartAreas[0].AxisY.LabelStyle.Format = "{G3}";

            c.ChartAreas[0].AxisX.Title =
                protoMetric.Resolution == MetricResolution.Hourly ? "Hour" :
                        protoMetric.Resolution == MetricResolution.Daily ? "Day" :
                            protoMetric.Resolution == MetricResolution.Monthly ? "Month" :
                                protoMetric.Resolution == MetricResolution.Yearly ? "Year" :
                                    "Time";
            // The metric name appears only when there is exactly one metric. The units always come
            // from the first metric.
            var withOrWithoutEntireNameBeingShown = metrics.Skip(1).Any() ? "(multiple metrics)" : protoMetric.Name;
            c.ChartAreas[0].AxisY.Title = withOrWithoutEntireNameBeingShown + " (" + protoMetric.Units + ")";
            return ChartRenderResult.Success(dataExporter);
        }

        /// <summary>
        /// Draws one black line per object, the element-wise sum of all its normalized metric
        /// series.
        /// </summary>
        public static ChartRenderResult LinesSummed(
            Chart c,
            IEnumerable<ObjectResults> objects,
            IEnumerable<MetricSettingsSeries> metrics)
        {
            if (metrics == null ||
                !metrics.Any() ||
                metrics.Any(m => !m.IsEnabled) ||
                !objects.Any())
                return ChartRenderResult.NoData();

            var protoMetric = metrics.First();
            var isHourly = protoMetric.Resolution == MetricResolution.Hourly;

            Func<ObjectResults, DataPointTag.ToolTipCreator> toolTipFactory = o =>
            {
                var time = protoMetric.Resolution == MetricResolution.Daily ? "Day" :
                    protoMetric.Resolution == MetricResolution.Hourly ? "Hour" :
                    protoMetric.Resolution == MetricResolution.Monthly ? "Month" :
                    protoMetric.Resolution == MetricResolution.Yearly ? "Year" :
                    "time";
                return (x, y) => $"{o.Identifier}\n(composite metric)\n{time} {x:G3}\n{y:G3} {protoMetric.Units}";
            };

            // Adds two lists element by element over their common length, then appends the rest of
            // the longer list. For example, [1,2,3] + [10,20] gives [11,22,3]. When the lengths
            // are equal, both picks are b and nothing is appended.
            Func<IList<double>, IList<double>, List<double>> add = (a, b) =>
            {
                var longuer = a.Count > b.Count ? a : b;
                var shorter = a.Count < b.Count ? a : b;
                return a.Zip(b, (d, f) => d + f).Concat(longuer.Skip(shorter.Count)).ToList();
            };
            var seriesList = new List<Series>();
            foreach (var o in objects)
            {
                // Starts empty, so the first addition just copies the first metric's normalized
                // values.
                var series = new List<double>();
                IList<double> unnormalizedSeries = null;
                foreach (var m in metrics)
                {
                    // As in LinesSeparate, a missing metric throws rather than being treated as
                    // zeros.
                    if (!o.Data.TryGetValue(m.Identifier, out unnormalizedSeries))
                        throw new ArgumentException(
                            $"Object '{o.Identifier}' does not have stored data for metric '{m.Name}");
                    var areaDivisor = m.IsNormalizedByFloorArea ? o.Area.GetValueOrDefault() : 1;
                    var occDivisor = m.IsNormalizedByOccupancy ? o.Occupancy.GetValueOrDefault() : 1.0;
                    // Each metric is divided by its own area and occupancy settings before
                    // summing, so the flags can differ per metric.
                    series = add(series, unnormalizedSeries.Select(y => y / areaDivisor / occDivisor).ToArray());
                }

                var s = new Series
                {
                    ChartType = SeriesChartType.Line,
                    Color = Color.Black,
                    Tag = new SeriesTag(o.Id, o.Identifier, protoMetric.Resolution, "(composite metric)", protoMetric.Units)
                };
                for (int i = 0; i < series.Count; i++)
                {
                    var p = new DataPoint(isHourly ? i : i + 1, series[i])
                    {
                        Tag = new DataPointTag(o.Id, toolTipFactory(o))
                    };
                    s.Points.Add(p);
                }
                seriesList.Add(s);
            }
            var dataExporter = DataExporterFactory.CreateLineDataExporter(seriesList);
            if (seriesList.Sum(s => s.Points.Count) >= 8760)
                return ChartRenderResult.DatasetNotRenderable(dataExporter,
                    "There are too many data points to render (they are still exportable)");
            foreach (var s in seriesList)
                c.Series.Add(s);

            var len = c.Series.Select(s => s.Points.Count).Max();
            c.ChartAreas[0].AxisX.Minimum = (isHourly ? 0 : 1);
            c.ChartAreas[0].AxisX.Maximum = (isHourly ? len - 1 : len);
            c.ChartAreas[0].AxisX.LabelStyle.Format = "{F0}";
            c.ChartAreas[0].AxisY.LabelStyle.Format = "{G3}";

            c.ChartAreas[0].AxisX.Title =
                protoMetric.Resolution == MetricResolution.Hourly ? "Hour" :
                        protoMetric.Resolution == MetricResolution.Daily ? "Day" :
                            protoMetric.Resolution == MetricResolution.Monthly ? "Month" :
                                protoMetric.Resolution == MetricResolution.Yearly ? "Year" :
                                    "Time";
            c.ChartAreas[0].AxisY.Title = "(composite metric) (" + protoMetric.Units + ")";
            return ChartRenderResult.Success(dataExporter);
        }

        /// <summary>
        /// Sums each object's series into one value per metric. It then plots the x metric against
        /// each y metric, one point series per y metric.
        /// </summary>
        public static ChartRenderResult ScatterMatched(
            Chart c,
            IEnumerable<ObjectResults> objects,
            MetricSettingsNonSeries x,
            IEnumerable<MetricSettingsNonSeries> ys)
        {
            if (ys == null ||
                !ys.Any() ||
                !objects.Any())
                return ChartRenderResult.NoData();

            // Derives RGB from the low three bytes of the string hash. The runtime does not
            // guarantee that hash stays the same across runs, so colours may change between
            // sessions.
            Func<string, Color> generateColor = name =>
            {
                var h = name.GetHashCode();
                return Color.FromArgb((byte)(h), (byte)(h >> 8), (byte)(h >> 16));
            };

            // Returns null when the object has no data for the metric. Nullable division also
            // turns a null Area or Occupancy into null when normalization is on.
            Func<ObjectResults, MetricSettingsNonSeries, double?> getValue = (o, m) =>
            {
                IList<double> series;
                if (!o.Data.TryGetValue(m.Identifier, out series))
                    return null;
                var sum = (double?)series.Sum();
                if (m.IsNormalizedByFloorArea)
                    sum = sum / o.Area;
                if (m.IsNormalizedByOccupancy)
                    sum = sum / o.Occupancy;
                return sum;
            };

            Func<ObjectResults, MetricSettingsNonSeries, MetricSettingsNonSeries, DataPointTag.ToolTipCreator> toolTipFactory
                 = (o, xm, ym) => (xval, yval) => $"{o.Identifier}\n{xm.DisplayName}: {xval:G3} {xm.Units}\n{ym.DisplayName}: {yval:G3} {ym.Units}";

            // x values are stored in object enumeration order. The loop below indexes them with a
            // counter, relying on objects enumerating in the same order again.
            var xs = objects.Select(o => getValue(o, x)).ToArray();
            // Max over nullable values ignores nulls.
            var maxX = xs.Max();
            var names = new Dictionary<Guid, string>();
            // Holds per-object values for export, keyed by object Id and then by metric
            // DisplayName, seeded with the x value.
            var vals = objects.ToDictionary(o => o.Id, o => new Dictionary<string, double?> { { x.DisplayName, getValue(o, x) } });

            // Any object without an x value makes the method return null instead of a
            // ChartRenderResult.
            if (vals.Values.Any(metric => metric.Values.Any(val => val == null)))
                return null;

            foreach (var m in ys)
            {
                var s = new Series
                {
                    ChartType = SeriesChartType.Point,
                    Color = generateColor(m.Name),
                };
                var vi = 0;
                foreach (var o in objects)
                {
                    var xval = xs[vi++];
                    if (xval == null) continue;
                    var yval = getValue(o, m);

                    // A missing y value also returns null, in the middle of filling the chart.
                    if (yval == null)
                        return null;

                    var p = new DataPoint(xval.Value, yval.Value)
                    {
                        Tag = new DataPointTag(o.Id, toolTipFactory(o, x, m))
                    };

                    s.Points.Add(p);
                    if (!string.IsNullOrWhiteSpace(o.Name))
                        names[o.Id] = o.Name;
                    // Metrics that share a DisplayName, including one equal to the x metric's,
                    // overwrite each other's value here.
                    vals[o.Id][m.DisplayName] = yval.Value;
                }
                c.Series.Add(s);
            }
            c.ChartAreas[0].AxisX.Minimum = 0;
            // The maximum is set only for a positive largest x. Otherwise the chart keeps its own
            // maximum.
            if (maxX > 0)
                c.ChartAreas[0].AxisX.Maximum = maxX.Value;
            c.ChartAreas[0].AxisX.Title = x.DisplayName + " (" + x.Units + ")";

            // Single() is reached only when exactly one y metric exists, so it cannot throw here.
            var withOrWithoutEntireNameBeingShown = ys.Skip(1).Any() ? "(multiple values)" : ys.Single().DisplayName;
            c.ChartAreas[0].AxisY.Title = withOrWithoutEntireNameBeingShown + " (" + ys.First().Units + ")";
            c.ChartAreas[0].AxisX.LabelStyle.Format = "{G3}";
            c.ChartAreas[0].AxisY.LabelStyle.Format = "{G3}";
            // Unwraps the nullable values, which the earlier null checks have ensured are all
            // present.
            var dict = vals.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToDictionary(innerKvp => innerKvp.Key, innerKvp => innerKvp.Value.Value));
            return ChartRenderResult.Success(DataExporterFactory.CreateScatterDataExporter(names, dict));
        }

        /// <summary>
        /// Plots one metric's summed value per object, with x as the object's rank after sorting
        /// ascending. For example, values 5, 2, 9 become points (0,2), (1,5), (2,9).
        /// </summary>
        public static ChartRenderResult ScatterSorted(
            Chart c,
            IEnumerable<ObjectResults> objects,
            MetricSettingsNonSeries y)
        {
            if (y == null ||
                !objects.Any())
                return ChartRenderResult.NoData();


            // The tooltip ignores the rank x and shows the metric's Name, while the exporter uses
            // DisplayName.
            Func<ObjectResults, DataPointTag.ToolTipCreator> toolTipFactory
                = o => (_, yVal) => $"{o.Identifier}\n{y.Name}: {yVal:G3} {y.Units}";

            // Same reduction as in ScatterMatched: sum the series, then divide by area or
            // occupancy if flagged, giving null when data or a divisor is missing.
            Func<ObjectResults, double?> getValue = o =>
            {
                IList<double> series;
                if (!o.Data.TryGetValue(y.Identifier, out series))
                    return null;
                var sum = (double?)series.Sum();
                if (y.IsNormalizedByFloorArea)
                    sum = sum / o.Area;
                if (y.IsNormalizedByOccupancy)
                    sum = sum / o.Occupancy;
                return sum;
            };

            var ys = objects
                .Select((o, i) => new{Object = o, Value = getValue(o)})
                .OrderBy(entry => entry.Value).ToArray();

            // The check comes after sorting. Any missing value makes the method return null.
            if (ys.Any(x => x.Value == null)) return null;

            // The points are built lazily and are created only when enumerated in the loop below.
            var points = ys
                         .Select((entry, i) =>
                         {
                             var p = new DataPoint(i, entry.Value.Value)
                             {
                                 Tag = new DataPointTag(entry.Object.Id ,toolTipFactory(entry.Object))
                             };
                             return p;
                         });

            var s = new Series
{
    ChartType = SeriesChartType.Point,
    Color = InferColor(y.Name)
};
            
            foreach (var p in points) s.Points.Add(p);
            c.Series.Add(s);
            c.ChartAreas[0].AxisX.Minimum = 0;
            // Fixes the x range to the ranks 0 to n-1. Rank labels are hidden because they carry
            // no meaning beyond order.
            c.ChartAreas[0].AxisX.Maximum = s.Points.Count - 1;
            c.ChartAreas[0].AxisX.Title = "Building #";
            c.ChartAreas[0].AxisY.Title = y.Name + " (" + y.Units + ")";
            c.ChartAreas[0].AxisX.LabelStyle.Enabled = false;
            c.ChartAreas[0].AxisY.LabelStyle.Format = "{G3}";
            // Exports identifier and value pairs in ascending value order, matching the plotted
            // ranks.
            return ChartRenderResult.Success(
                DataExporterFactory.CreateScatterDataExporter(
                    y.DisplayName,
                    ys.Select(x => (x.Object.Identifier, x.Value))));
        }
        #endregion

    }
}

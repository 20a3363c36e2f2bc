/*
 * Turns the current quick-results metric into per-building colors. CreateFalsecolorFunction
 * gathers one raw value per building, either a summed energy series from the plug-in's results or
 * overheating hours. It scales each value between a min and max and maps it onto a three-color
 * gradient. Falsecolor stores the function on the plug-in and applies it to the buildings. The
 * bounds come from the data unless locked in the control, and unlocked bounds are written back to
 * it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using static Umi.Energy.MetricNames;

namespace Umi.Energy
{
    static class Falsecoloring
    {
        static readonly Color Left   = Color.FromArgb(255, 0, 109, 255);
        static readonly Color Middle = Color.FromArgb(255, 255, 255, 0);
        static readonly Color Right  = Color.FromArgb(255, 255, 0, 55);

        /// <summary>
        /// Respond to a change on the user interface.
        /// Uses the energy results held in memory to generate
        /// the value to be shown in the interface.
        ///
        /// The energy use metrics can be normalized by total floor area.
        /// </summary>
        public static void Falsecolor(IEnumerable<IUmiBuilding> buildings)
        {
            var colorfunc = CreateFalsecolorFunction(buildings);

            EnergyPlugIn.Instance.GetCurrentFalsecolor = colorfunc;
            // With no current project the function is still stored, but no buildings are
            // recolored.
            UmiContext.Current?.FalsecolorBuildings(buildings, colorfunc);
        }

        private static Color ColorFromLinearGradient(double x, Color from, Color to)
        {
            // A NaN position is drawn black.
            if (double.IsNaN(x)) return Color.Black;

            var invertedx = 1 - x;

            // Each channel starts at the smaller component and moves toward the larger one. Using
            // invertedx when from is larger makes x = 0 give from and x = 1 give to. For example,
            // R from 0 to 255 at x = 0.25 gives 63.75, which truncates to 63.
            double a = Math.Min(from.A, to.A) + Math.Abs(from.A - to.A) * ((from.A > to.A) ? invertedx : x);
            double r = Math.Min(from.R, to.R) + Math.Abs(from.R - to.R) * ((from.R > to.R) ? invertedx : x);
            double g = Math.Min(from.G, to.G) + Math.Abs(from.G - to.G) * ((from.G > to.G) ? invertedx : x);
            double b = Math.Min(from.B, to.B) + Math.Abs(from.B - to.B) * ((from.B > to.B) ? invertedx : x);

            return Color.FromArgb((int)a, (int)r, (int)g, (int)b);
        }

        private static Color ToColor(double value, Color left, Color center, Color right)
        {
            value = Math.Max(0, Math.Min(1, value));
            // Cosine easing makes progress 0 at both ends and 1 in the middle. So value 0 gives
            // left, 0.5 gives center and 1 gives right, while value 0.25 gives progress 0.5,
            // halfway from left to center.
            var progress = (Math.Cos(((value * 2) - 1) * Math.PI) + 1) / 2;

            // Exactly 0.5 picks right, but progress is 1 there, so the result is center either
            // way.
            var from = value < 0.5 ? left : right;

            return ColorFromLinearGradient(progress, from, center);
        }

        private static Func<IUmiBuilding, Color?> CreateFalsecolorFunction(IEnumerable<IUmiBuilding> buildings)
        {
            IEnumerable<RawResult> rawResults;

            var currentMetric = EnergyPlugIn.Instance.CurrentQuickresultsMetric;

            var hasDatabaseName = MetricNames.InterfaceToDatabaseNameMap.TryGetValue(currentMetric, out var metricName);

            if (hasDatabaseName)
            {
                var buildingIds = new HashSet<Guid>(buildings.Select(o => o.Id));
                rawResults = GetEnergyResultsFromMemory(metricName, buildingIds, EnergyPlugIn.Instance.NormalizeCurrentMetric);
            }
            else if (currentMetric == "Overheating")
            {

                rawResults = GetOverheatingResults(UmiContext.Current, buildings);
            }
            else
            {
                rawResults = Enumerable.Empty<RawResult>();
            }

            // No results means no coloring. Exactly one result has no range, so only that building
            // gets the middle color.
            if (!rawResults.Any())
            {
                return building => new Color?(); // Return blank for no falsecoloring
            }

            else if (rawResults.Any() && !rawResults.Skip(1).Any())
            {
                // Only one building with results - color it half-way along the hot->cold gradient
                return building => building.Id == rawResults.First().Id ? Middle : new Color?();
            }
            else
            {
                var min = rawResults.Min(x => x.Value);
                var max = rawResults.Max(x => x.Value);

                // Handle locking the min or the max
                // Use the current value if the variable isn't parseable - this is the case
                // if the user types non-numbers into the max/min box.
                if (EnergyPlugIn.Instance.FalsecolorMinimumIsLocked)
                {
                    // A locked bound that fails to parse falls back to the value from the data.
                    min = double.TryParse(EnergyPlugIn.Instance.FalsecolorMinimum, out var lockedMin) ? lockedMin : min;
                }
                else
                {
                    // Written back rounded with "F0"; for example, 1234.6 shows as "1235".
                    EnergyPlugIn.Instance.FalsecolorMinimum = min.ToString("F0");
                }

                if (EnergyPlugIn.Instance.FalsecolorMaximumIsLocked)
                {
                    max = double.TryParse(EnergyPlugIn.Instance.FalsecolorMaximum, out var lockedMax) ? lockedMax : max;
                }
                else
                {
                    EnergyPlugIn.Instance.FalsecolorMaximum = max.ToString("F0");
                }

                // Fix for the case that we're trying to falsecolor a single value.
                if (max <= min)
                {
                    // Equal values, or locked bounds set the wrong way round, would divide by zero
                    // or invert the scale, so nothing is colored.
                    return building => new Color?(); // Return blank for no falsecoloring
                }

                // Values outside locked bounds are clamped in ToColor. For example, with min 0 and
                // max 200, a value of 50 gives 0.25, halfway from left to middle.
                var colorLookup = rawResults.ToDictionary(x => x.Id, x => ToColor((x.Value - min) / (max - min), Left, Middle, Right));

                // Buildings without a result are white, unlike the null returned in the
                // no-coloring cases.
                return building => colorLookup.TryGetValue(building.Id, out Color c) ? c : Color.White;
            }
        }

        /// <summary>
        /// One scalar value for one building id.
        /// </summary>
        internal class RawResult
        {
            public Guid Id { get; set; }
            public double Value { get; set; }
        }

        private static IEnumerable<RawResult> GetEnergyResultsFromMemory(string metricName, ISet<Guid> objects, bool normalize)
        {
            // Walks every stored result, keeping those for the requested buildings that contain
            // the metric.
            foreach ((var id, var umiObj) in EnergyPlugIn.Instance.Results.Select(r => (r.Key, r.Value)))
            {
                if (objects.Contains(id) && umiObj.Data.TryGetValue(metricName, out var value))
                {
                    // The whole series is summed. Normalizing divides by the first TotalArea
                    // value, which throws if that series is missing and gives an infinite or NaN
                    // value if the area is zero.
                    var intensity = value.Data.Sum();

                    if (normalize) intensity /= umiObj.Data[TotalArea].Data.First();

                    yield return new RawResult { Id = id, Value = intensity };
                }
            }
        }

        internal static IEnumerable<RawResult> GetOverheatingResults(UmiContext context, IEnumerable<IUmiBuilding> buildings)
        {
            // Without a context or weather file there are no overheating values, so nothing is
            // colored.
            if (context?.WeatherFilePath == null)
                return Enumerable.Empty<RawResult>();

            // The building-area setting is divided by 100 before it is passed on as the area
            // threshold.
            var areaThreshold = context.ProjectSettings.ThermalComfortBuildingArea / 100;
            var temperatureThreshold = context.ProjectSettings.ThermalComfortTemperatureThreshold;
            var hoursPerTimestep = 0.2;

            // The weekday of the weather year's first day is read from the weather file and passed
            // to the hour count.
            DayOfWeek firstDayOfYear = Helpers.FirstDayOfYear(context.WeatherFilePath);

            var hours = ThermalComfort.UncomfortableHours(buildings, hoursPerTimestep, areaThreshold, temperatureThreshold, firstDayOfYear);

            return hours.Select(kvp => new RawResult { Id = kvp.Key, Value = kvp.Value });
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;

namespace EmbodiedUmi
{
    /// <summary>
    /// Falsecolours the buildings entered by EBuildingColorResult, from blue (minimum) through
    /// yellow to red (maximum). The set and the colours are shared by every instance, so a recolor
    /// with new settings reuses the buildings chosen last.
    /// </summary>
    public class EVisualizationManager
    {
        internal static readonly Color[] Scale = { Color.Blue, Color.Yellow, Color.Red };

        private static readonly Dictionary<Guid, EBuildingColorResult> results = new Dictionary<Guid, EBuildingColorResult>();
        private static Dictionary<Guid, Color> colors = new Dictionary<Guid, Color>();
        private double minValue, maxValue;

        internal static void Add(EBuildingColorResult result) => results[result.Id] = result;

        /// <summary>
        /// The building's colour from the last EColorResults, or null (shown white) if it had none.
        /// </summary>
        internal static Color? Falsecolor(IUmiBuilding building) => colors.TryGetValue(building.Id, out var c) ? c : (Color?)null;

        public void ClearResults()
        {
            results.Clear();
            colors = new Dictionary<Guid, Color>();
        }

        /// <summary>
        /// A bound of -1 is not locked and becomes the lowest or highest value. Values outside a
        /// locked range take the end colours. Every visible building is repainted, so buildings
        /// outside the set lose earlier colours.
        /// </summary>
        public void EColorResults(string metric, string resType, string resNorm, int year, double min, double max)
        {
            var values = results.Values.ToDictionary(r => r.Id, r => r.Value(metric == "E Carbon (kgCO2)", resType, resNorm, year));
            minValue = min != -1 ? min : values.Values.DefaultIfEmpty().Min();
            maxValue = max != -1 ? max : values.Values.DefaultIfEmpty().Max();
            colors = values.ToDictionary(kv => kv.Key, kv => ColorAt(maxValue > minValue ? (kv.Value - minValue) / (maxValue - minValue) : 0.5));
            UmiContext.Current?.FalsecolorBuildings(UmiContext.Current.Buildings.Visible, Falsecolor);
        }

        public double GetMinValue() => minValue;

        public double GetMaxValue() => maxValue;

        /// <summary>
        /// Linear between the scale's stops at 0, 0.5 and 1; t outside 0..1 (or NaN) is clamped.
        /// </summary>
        internal static Color ColorAt(double t)
        {
            t = t > 1 ? 1 : t > 0 ? t : 0;
            var (from, to, u) = t < 0.5 ? (Scale[0], Scale[1], t * 2) : (Scale[1], Scale[2], t * 2 - 1);
            int Mix(int a, int b) => (int)Math.Round(a + (b - a) * u);
            return Color.FromArgb(Mix(from.R, to.R), Mix(from.G, to.G), Mix(from.B, to.B));
        }
    }
}

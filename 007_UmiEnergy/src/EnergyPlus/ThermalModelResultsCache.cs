using System.Collections.Concurrent;
using ArchsimLib;
using ShoeboxerLib;

namespace Umi.Energy.EnergyPlus
{
    /// <summary>
    /// The .eso results of each shoebox model, read once however many buildings the shoebox stands for; the cached
    /// series are never changed, callers scale copies.
    /// </summary>
    public class ThermalModelResultsCache
    {
        private readonly ConcurrentDictionary<ThermalModel, EsoReader.EsoResult[]> results = new ConcurrentDictionary<ThermalModel, EsoReader.EsoResult[]>();

        /// <summary>
        /// The zones a building's results come from: per cluster id, the perimeter zone of the cluster's model standing
        /// for the cluster's area, and its core zone for that area's share of core.
        /// </summary>
        public static IEnumerable<(ThermalModel Model, string Zone, double Area)> Zones(Building building, BuildingGroup bg) =>
            building.shoeboxAreaWeights.SelectMany(w =>
            {
                var tm = bg.ClusterModel(w.Key);
                return new[] { (tm, "Perim", w.Value), (tm, "Core", w.Value / building.geoProperties.PerimeterArea * building.geoProperties.CoreArea) };
            });

        /// <summary>The zone's series of the variable (summed over its reports of it), or null when the model has none.</summary>
        public double[] Series(ThermalModel tm, string zone, string variable)
        {
            var rs = results.GetOrAdd(tm, t => EsoReader.LoadEsoFile(t.settings.LaunchSettings.WORKDIR + "/" + t.settings.LaunchSettings.PROJNAME + ".eso", t).Values.ToArray())
                .Where(r => r.typ == EsoReader.esoType.sensor && string.Equals(r.zone, zone, StringComparison.OrdinalIgnoreCase) && string.Equals(r.tag, variable, StringComparison.OrdinalIgnoreCase))
                .ToList();
            return rs.Count == 0 ? null : rs.Skip(1).Aggregate(rs[0].values.ToArray(), (sum, r) => sum.Zip(r.values, (a, b) => a + b).ToArray());
        }
    }
}

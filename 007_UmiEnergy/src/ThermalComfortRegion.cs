using ShoeboxerLib;
using Umi.Energy.EnergyPlus;

namespace Umi.Energy
{
    /// <summary>A part of a building's floor (m²) and the operative temperature (C) of the shoebox zone standing for it.</summary>
    public class ThermalComfortRegion
    {
        public Guid ParentBuildingId { get; set; }
        public double AreaWeight { get; set; }
        public double[] Temperature { get; set; }

        public static IEnumerable<ThermalComfortRegion> ExtractAll(BuildingGroup bg, ThermalModelResultsCache cache) =>
            bg.Buildings.SelectMany(b => ThermalModelResultsCache.Zones(b, bg).Select(z => new ThermalComfortRegion
            {
                ParentBuildingId = Guid.Parse(b.RhinoDocID),
                AreaWeight = z.Area,
                Temperature = cache.Series(z.Model, z.Zone, MetricNames.EPlusTemperatureName)
            })).ToList();
    }
}

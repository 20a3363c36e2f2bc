using ShoeboxerLib;

namespace Umi.Energy.EnergyPlus
{
    public static class SimulationResultsProcessing
    {
        private static readonly string[] Variables =
        {
            EnergyPlusVariable.Names.Cooling, EnergyPlusVariable.Names.DomesticHotWater, EnergyPlusVariable.Names.Equipment,
            EnergyPlusVariable.Names.Heating, EnergyPlusVariable.Names.Lighting, EnergyPlusVariable.Names.WindowRadiation
        };

        /// <summary>
        /// A building's site energy (J) per variable the shoeboxes report: each shoebox zone's values per m² (the zone
        /// multiplier is 1/floor area) times the building area it stands for, summed; hot water is divided by the zone's
        /// DHW coefficient of performance.
        /// </summary>
        public static IEnumerable<EnergyPlusVariable> GetSiteEnergy(Building building, BuildingGroup bg, ThermalModelResultsCache cache)
        {
            var zones = ThermalModelResultsCache.Zones(building, bg).ToList();
            foreach (var name in Variables)
            {
                double[] total = null;
                foreach (var (tm, zone, area) in zones)
                {
                    var series = cache.Series(tm, zone, name);
                    if (series == null) continue;
                    var factor = name == EnergyPlusVariable.Names.DomesticHotWater
                        ? area / (zone == "Perim" ? building.Settings.DhwCopPerimeter : building.Settings.DhwCopCore)
                        : area;
                    total = series.Select((v, i) => v * factor + (total?[i] ?? 0)).ToArray();
                }
                if (total != null) yield return new EnergyPlusVariable(name, total);
            }
        }
    }
}

using System.IO;
using Newtonsoft.Json;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;

namespace Umi.Energy
{
    /// <summary>The thermal comfort regions of the open project, kept in its auxiliary file thermal-comfort-regions.json.</summary>
    public static class ThermalComfort
    {
        private const string FileName = "thermal-comfort-regions.json";
        private static List<ThermalComfortRegion> regions = new List<ThermalComfortRegion>();

        public static ICollection<ThermalComfortRegion> CurrentRegions => regions;

        /// <summary>Makes the regions current; save also stores them in the open project.</summary>
        public static void SetComfortRegions(IEnumerable<ThermalComfortRegion> comfortRegions, bool save)
        {
            regions = comfortRegions.ToList();
            if (save) UmiContext.Current?.AuxiliaryFiles.StoreText(FileName, JsonConvert.SerializeObject(regions));
        }

        public static IEnumerable<ThermalComfortRegion> ComfortRegions(UmiContext context)
        {
            var path = context.AuxiliaryFiles.GetFullPath(FileName);
            return File.Exists(path) ? JsonConvert.DeserializeObject<ThermalComfortRegion[]>(File.ReadAllText(path)) ?? new ThermalComfortRegion[0] : new ThermalComfortRegion[0];
        }

        public static void PurgeComfortRegions()
        {
            regions = new List<ThermalComfortRegion>();
            UmiContext.Current?.AuxiliaryFiles.DeleteFile(FileName);
        }

        /// <summary>
        /// Per building with regions: the hours of the timesteps in which its regions warmer than tempThreshold cover at
        /// least areaThreshold of its region area, counting only the hours its perimeter occupancy schedule (the year
        /// beginning on firstDay) leaves occupied; a building without that schedule counts every hour.
        /// </summary>
        public static IEnumerable<KeyValuePair<Guid, double>> UncomfortableHours(IEnumerable<IUmiBuilding> buildings, double hoursPerTimestep, double areaThreshold, double tempThreshold, DayOfWeek firstDay)
        {
            var byBuilding = regions.Where(r => r.Temperature != null).ToLookup(r => r.ParentBuildingId);
            foreach (var building in buildings)
            {
                var own = byBuilding[building.Id].ToList();
                if (own.Count == 0) continue;
                var occupancy = building.Template?.Perimeter?.Loads?.OccupancySchedule?.ToHourArray(firstDay);
                var area = own.Sum(r => r.AreaWeight);
                var hours = 0.0;
                for (var t = 0; t < own.Min(r => r.Temperature.Length); t++)
                {
                    if (occupancy != null && occupancy[(int)(t * hoursPerTimestep) % occupancy.Length] <= 0) continue;
                    if (own.Where(r => r.Temperature[t] > tempThreshold).Sum(r => r.AreaWeight) >= areaThreshold * area) hours += hoursPerTimestep;
                }
                yield return new KeyValuePair<Guid, double>(building.Id, hours);
            }
        }
    }
}

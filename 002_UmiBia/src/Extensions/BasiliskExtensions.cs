/*
 * Derives temperature bounds and light figures from a zone definition. Setpoints give the
 * temperature range, the illuminance target becomes a photon flux density, and a single repeating
 * lighting day turns that flux into a daily light amount. SingleDaySchedule enforces that
 * repeating day and throws for any other schedule.
 */
using Basilisk.Core;
using System;
using System.Linq;

namespace Umi.Bia.Extensions
{
    public static class BasiliskExtensions
    {
        const double LuxToPpfd = 11.27;

        public static double MaxTemperature(this ZoneDefinition zone) => zone.Conditioning.CoolingSetpoint;

        public static double MinTemperature(this ZoneDefinition zone) => zone.Conditioning.HeatingSetpoint;

        public static double PhotoPeriod(this DaySchedule schedule) => schedule.Values.Sum();

        /// <summary>
        /// Example: 11270 lux gives 1000 µmol/m²/s; with schedule values summing to 16, the result
        /// is 1000/1e6 × 16 × 3600 = 57.6 mol/m².
        /// </summary>
        public static double PhotosyntheticallyActiveRadiation(this ZoneDefinition zone)
        {
            var singleDaySchedule = 
                SingleDaySchedule(zone.Loads.LightsAvailabilitySchedule);
            // µmol / ( m^2 * s ) * s = µmol * m^-2
            // µmol * m^-2 / 1'000'000 = mol * m^-2
            return zone.PhotosyntheticPhotonFluxDensity() / 1000000 
                    * singleDaySchedule.PhotoPeriod() * 60 * 60;
        }

        public static double PhotosyntheticPhotonFluxDensity(this ZoneDefinition zone)
        {
            // With lighting off, flux and therefore daily light are zero.
            if (!zone.Loads.IsLightingOn) return 0;
            return zone.Loads.IlluminanceTarget / LuxToPpfd;
        }

        public static double consumers(this ZoneDefinition zone)
        {
            if (!zone.Loads.IsPeopleOn) return 0;
            return zone.Loads.PeopleDensity;
        }

        /// <summary>
        /// Throws unless the year schedule has exactly one part and Distinct finds only one day
        /// schedule in its week.
        /// </summary>
        public static DaySchedule SingleDaySchedule(this YearSchedule schedule)
        {
            if (schedule.Parts.Count != 1)
            {
                throw new ArgumentException($"Year schedule {schedule.Name} has more than a single part", nameof(schedule));
            }
            if (schedule.Parts[0].Schedule.Days.Distinct().Count() != 1)
            {
                throw new ArgumentException($"Week schedule {schedule.Parts[0].Schedule.Name} used by year schedule {schedule.Name} does not have a consistent day schedule", nameof(schedule));
            }

            return schedule.Parts[0].Schedule.Days.First();
        }
    }
}

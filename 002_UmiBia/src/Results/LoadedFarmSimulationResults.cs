/*
 * Exposes a stored data object's named series as farm simulation results, looking up each metric
 * by key every time it is read. Scalar metrics expect a series with exactly one value. When the
 * series is missing or has any other count, they return a default. List metrics return the series,
 * or an empty array when it is absent. CropName is not part of the data; ResultsCache sets it from
 * the matching building.
 */
using Umi.Core;

namespace Umi.Bia.Results
{
    internal class LoadedFarmSimulationResults : IUmiObject, IFarmSimulationResults
    {


        public string CropName { get; set; }

        public double GrossYield => TryGet("BIA/Gross Yield", 0);

        public double GrowingArea => TryGet("BIA/Growing Area", 0);

        public double GrowingAreaGreenhouse => TryGet("BIA/Growing Area Greenhouse", 0);

        public double GrownMass => TryGet("BIA/Grown Mass", 0);

        public IList<double> LightingSchedule => TryGet("BIA/Lighting Schedule");

        /// <summary>
        /// The defaults are int.MinValue here and int.MaxValue for the minimum, so a missing range
        /// reads as extreme values rather than 0.
        /// </summary>
        public double MaxTemperature => TryGet("BIA/Max Growing Temperature", int.MinValue);

        public double MarketableMass => TryGet("BIA/Marketable Mass", 0);

        public double WorkingAreaM2 => TryGet("BIA/Working Area", 0);

        public double MinTemperature => TryGet("BIA/Min Growing Temperature", int.MaxValue);

        /// <summary>
        /// Guid.Parse throws FormatException when Id is not a valid GUID.
        /// </summary>
        public Guid ObjectId => Guid.Parse(Id);

        public IList<double> Temperature => TryGet("BIA/Operative Temperature");

        public double Workers => TryGet("BIA/Workers", 0);

        public IDictionary<string, UmiDataSeries> Data { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }

        private IList<double> TryGet(string metricName)
        {
            if (!Data.TryGetValue(metricName, out var series))
                return new double[] {};

            return series.Data;
        }
        private double TryGet(string metricName, double defaultValue)
        {
            if (!Data.TryGetValue(metricName, out var series))
                return defaultValue;

            // A series holding zero values or more than one value falls through to the default.
            if (series.Data.Count == 1)
                return series.Data[0];

            return defaultValue;
        }
    }
}

/*
 * Declares the results a farm simulation reports for one object: crop name, yields and masses,
 * growing and working areas, worker count, temperature limits, and the lighting schedule and
 * temperature series. MetricName holds matching metric keys, each prefixed with "BIA/".
 */
using System;
using System.Collections.Generic;
using Umi.Core;

namespace Umi.Bia.Results {
    public interface IFarmSimulationResults : IUmiObject {
        string CropName { get; }
        double GrossYield { get; }
        double GrownMass { get; }
        double GrowingArea { get; }
        double GrowingAreaGreenhouse { get; }
        IList<double> LightingSchedule { get; }
        double MaxTemperature { get; }
        double MarketableMass { get; }
        double WorkingAreaM2 { get; }

        double MinTemperature { get; }
        Guid ObjectId { get; }
        IList<double> Temperature { get; }
        double Workers { get; }
    }

    /// <summary>
    /// Most keys match a property name, but the temperature keys use different names:
    /// MaxGrowingTemperature, MinGrowingTemperature and OperativeTemperature.
    /// </summary>
    public static class MetricName {
        public const string GrossYield = "BIA/Gross Yield";
        public const string GrowingArea = "BIA/Growing Area";
        public const string GrowingAreaGreenhouse = "BIA/Growing Area Greenhouse";
        public const string GrownMass = "BIA/Grown Mass";
        public const string LightingSchedule = "BIA/Lighting Schedule";
        public const string MaxGrowingTemperature = "BIA/Max Growing Temperature";
        public const string MarketableMass = "BIA/Marketable Mass";
        public const string MinGrowingTemperature = "BIA/Min Growing Temperature";
        public const string OperativeTemperature = "BIA/Operative Temperature";
        public const string Workers = "BIA/Workers";
        public const string WorkingAreaM2 = "BIA/Working Area";
    }
}

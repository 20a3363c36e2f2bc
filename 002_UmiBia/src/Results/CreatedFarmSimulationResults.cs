/*
 * Carries one farm's simulation output. The energy series go to the EnergySimulationResults base,
 * while the crop, area, temperature, lighting-schedule and worker values stay on this class.
 * AdditionalSeries turns those extra values into named UmiDataSeries under a BIA/ prefix, and the
 * explicit IFarmSimulationResults.ObjectId exposes the base ObjectId through the farm interface.
 */
using System.Collections.Generic;
using Umi.Core;
using Umi.RhinoServices.Energy;

namespace Umi.Bia.Results
{
    public class CreatedFarmSimulationResults : EnergySimulationResults, IFarmSimulationResults
    {
        /// <summary>
        /// Parameter order differs from the base call. totalArea, cooling, domesticHotWater,
        /// equipment, heating and lighting are forwarded, and the base's last argument is always a
        /// new zero-filled array of 8760 values. isGreenHouse defaults to false, so callers that
        /// omit it produce closed-farm results.
        /// </summary>
        public CreatedFarmSimulationResults(System.Guid objectId, string name, string cropName, double totalArea, double workers, double[] cooling, double[] domesticHotWater, double[] equipment, double[] heating, double grossYield, double growingArea, double grownMass, double[] lighting, double[] temperature,
            double maxTemperature, double minTemperature, double workingAreaM2, double marketableMass, IList<double> lightingSchedule, bool isGreenHouse = false) : base(objectId, name, totalArea, cooling, domesticHotWater, equipment, heating, lighting, new double[8760])
        {
            CropName = cropName;
            GrossYield = grossYield;
            GrowingArea = growingArea;
            GrownMass = grownMass;
            LightingSchedule = lightingSchedule;
            MarketableMass = marketableMass;
            MaxTemperature = maxTemperature;
            MinTemperature = minTemperature;
            Temperature = temperature;
            Workers = workers;
            IsGreenHouse = isGreenHouse;
            WorkingAreaM2 = workingAreaM2;
        }
        public bool IsGreenHouse { get; }
        public double CarbonPerKilowattHour { get; }
        public double CostPerKilowattHour { get; }
        public double FoodExpenditure { get; }
        public string CropName { get; }
        public double GrossYield { get; }
        public double GrowingArea { get; }
        public double GrowingAreaGreenhouse { get; }
        public double GrownMass { get; }
        public IList<double> LightingSchedule { get; }
        public double MarketableMass { get; }
        public double WorkingAreaM2 { get; }
        public double MaxTemperature { get; }
        public double MinTemperature { get; }
        public IList<double> Temperature { get; }
        public double Workers { get; }

        /// <summary>
        /// This is an explicit implementation, so ObjectId is reached through the interface without
        /// adding a second public member.
        /// </summary>
        System.Guid IFarmSimulationResults.ObjectId => ObjectId;

        /// <summary>
        /// This is an iterator: nothing is built until the sequence is enumerated, and each pass
        /// creates new series objects. It yields ten entries in a fixed order, each keyed by its
        /// own Name. Scalars become one-element arrays, so a GrossYield of 12.5 becomes Data =
        /// [12.5] with units kg/m2/y.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, UmiDataSeries>> AdditionalSeries()
        {
            var ygdataseries = new UmiDataSeries
            {
                Name = "BIA/Gross Yield",
                Data = new double[] { GrossYield },
                Units = "kg/m2/y"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(ygdataseries.Name, ygdataseries);

            var gadataseries = new UmiDataSeries
            {
                Name = "BIA/Growing Area",
                Data = new double[] { GrowingArea },
                Units = "m2"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(gadataseries.Name, gadataseries);

            var gmdataseries = new UmiDataSeries
            {
                Name = "BIA/Grown Mass",
                Data = new double[] { GrownMass },
                Units = "kg/y"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(gmdataseries.Name, gmdataseries);

            var tempmaxdataseries = new UmiDataSeries
            {
                Name = "BIA/Max Growing Temperature",
                Data = new double[] { MaxTemperature },
                Units = "degC"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(tempmaxdataseries.Name, tempmaxdataseries);

            var mmdataseries = new UmiDataSeries
            {
                Name = "BIA/Marketable Mass",
                Data = new double[] { MarketableMass },
                Units = "kg/y"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(mmdataseries.Name, mmdataseries);

            var warealvdataseries = new UmiDataSeries
            {
                Name = "BIA/Working Area",
                Data = new double[] { WorkingAreaM2 },
                Units = "m2"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(warealvdataseries.Name, warealvdataseries);

            var tempmindataseries = new UmiDataSeries
            {
                Name = "BIA/Min Growing Temperature",
                Data = new double[] { MinTemperature },
                Units = "degC"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(tempmindataseries.Name, tempmindataseries);

            // Temperature and LightingSchedule are assigned directly as Data lists, and they are
            // the only two series marked Hourly.
            var templistdataseries = new UmiDataSeries
            {
                Name = "BIA/Operative Temperature",
                Data = Temperature,
                Units = "degC",
                Resolution = "Hourly"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(templistdataseries.Name, templistdataseries);

            // No Units value is set here, unlike the other nine series.
            var lightingscheduledataseries = new UmiDataSeries
            {
                Name = "BIA/Lighting Schedule",
                Data = LightingSchedule,
                Resolution = "Hourly"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(lightingscheduledataseries.Name, lightingscheduledataseries);

            var workersdataseries = new UmiDataSeries
            {
                Name = "BIA/Workers",
                Data = new double[] { Workers },
                Units = "people"
            };
            yield return new KeyValuePair<string, UmiDataSeries>(workersdataseries.Name, workersdataseries);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Umi.Core;

namespace Umi.RhinoServices.Energy
{
    internal class EnergySimulationResultsReadModel : IUmiObject
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public IDictionary<string, UmiDataSeries> Data { get; set; }

        public double Area
        {
            get
            {
                // This literal is the same key as MetricName.TotalArea; with no such entry the
                // area is 0.
                if (!Data.TryGetValue("SDL Energy/Total Area", out var totalAreaSeries))
                {
                    return 0;
                }

                return totalAreaSeries.Data[0];
            }
        }

        public EnergySimulationResults ResultsObject
        {
            get
            {
                // Guid.Parse throws if Id is not a valid Guid string.
                var id = Guid.Parse(Id);

                return new EnergySimulationResults(id,
                    Name,
                    Area,
                    cooling: TryGetSeries(MetricName.Cooling),
                    domesticHotWater: TryGetSeries(MetricName.DomesticHotWater),
                    equipment: TryGetSeries(MetricName.Equipment),
                    heating: TryGetSeries(MetricName.Heating),
                    lighting: TryGetSeries(MetricName.Lighting),
                    windowRadiation: TryGetSeries(MetricName.WindowRadiation));
            }
        }

        private double[] TryGetSeries(string name)
        {
            if (!Data.TryGetValue(name, out var dataSeries))
            {
                return null;
            }

            // ToArray creates a new array, so the rebuilt results do not share storage with this
            // model.
            return dataSeries.Data.ToArray();
        }
    }
}

/*
 * Holds one building's simulated energy series and presents them to UMI as a read-only object
 * whose Data dictionary is rebuilt on every read. The constructor checks that all non-empty series
 * share one length and replaces null series with empty arrays. The Data getter then sums the
 * operational series into a total, drops empty series, tags each remaining series with a
 * resolution derived from its length, adds a one-value area series and merges any extra series a
 * subclass supplies. Name, Id and Data throw when set, so values can only come in through the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Umi.Core;

namespace Umi.RhinoServices.Energy
{
    public class EnergySimulationResults : IUmiObject
    {
        private readonly string name;

        public EnergySimulationResults(
            Guid objectId, string name, double totalArea, double[] cooling = null, double[] domesticHotWater = null, double[] equipment = null, double[] heating = null, double[] lighting = null, double[] windowRadiation = null)
        {
            // The check runs before nulls are replaced and skips null and empty series, so lengths
            // 12, 12 and 0 pass while 12 and 365 throw.
            ThrowIfNotSameLength(cooling, domesticHotWater, equipment, heating, lighting, windowRadiation);
            this.name = name;

            ObjectId = objectId;
            TotalArea = totalArea;

            // An empty array stands for a series that was not supplied; later code tests only
            // Length, and Data leaves such series out.
            CoolingKwh = cooling ?? new double[0];
            DomesticHotWaterKwh = domesticHotWater ?? new double[0];
            EquipmentKwh = equipment ?? new double[0];
            HeatingKwh = heating ?? new double[0];
            LightingKwh = lighting ?? new double[0];
            WindowRadiationKwh = windowRadiation ?? new double[0];
        }

        public Guid ObjectId { get; }

        public double TotalArea { get; }

        public double[] CoolingKwh { get; }

        public double[] DomesticHotWaterKwh { get; }

        public double[] EquipmentKwh { get; }

        public double[] HeatingKwh { get; }

        public double[] LightingKwh { get; }

        public double[] WindowRadiationKwh { get; }

        public string Name
        {
            get => name;
            set => throw new NotSupportedException("EnergySimulationResults objects are read-only");
        }

        public string Id
        {
            // Id is computed from ObjectId on each read, so it always matches the Guid given to
            // the constructor.
            get => ObjectId.ToString();
            set => throw new NotSupportedException("EnergySimulationResults objects are read-only");
        }

        public IDictionary<string, UmiDataSeries> Data
        {
            get 
            {
                // Window radiation is not part of the total. Aggregate starts from an empty
                // sequence, so the first non-empty series becomes the running total and later ones
                // are added element by element; if all five are empty, the total is empty and is
                // dropped below.
                var totalOperationalEnergy = new[] { CoolingKwh, DomesticHotWaterKwh, EquipmentKwh, HeatingKwh, LightingKwh }
                    .Aggregate(Enumerable.Empty<double>(), AddSeriesTreatingEmptyAsZeroes)
                    .ToArray();

                // Only non-empty series are kept, so Data holds just the metrics that were
                // supplied, plus the total when any operational series exists.
                var series = new[]
                    {
                        (MetricName.Cooling, CoolingKwh),
                        (MetricName.Heating, HeatingKwh),
                        (MetricName.DomesticHotWater, DomesticHotWaterKwh),
                        (MetricName.Equipment, EquipmentKwh),
                        (MetricName.Lighting, LightingKwh),
                        (MetricName.WindowRadiation, WindowRadiationKwh),
                        (MetricName.TotalEnergy, totalOperationalEnergy),
                    }
                    .Where(x => x.Item2.Length != 0)
                    .ToDictionary(x => x.Item1, x => ToSeries(x.Item1, x.Item2));

                var totalAreaSeries = new UmiDataSeries
                {
                    Name = MetricName.TotalArea,
                    Data = new[] { TotalArea },
                    Units = "m2"
                };
                // Total area is added even when every energy series is empty, so Data is never
                // empty.
                series.Add(totalAreaSeries.Name, totalAreaSeries);

                foreach(var additionalSeries in AdditionalSeries())
                {
                    // Dictionary.Add throws if a subclass returns a key that is already present,
                    // such as one of the metric names above.
                    series.Add(additionalSeries.Key, additionalSeries.Value);
                }
                return series;
            }
            set => throw new NotSupportedException("EnergySimulationResults objects are read-only");
        }

        /// <summary>
        /// Subclasses override this to append their own series to Data; the base version adds
        /// nothing.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<string, UmiDataSeries>> AdditionalSeries()
        {
            return Enumerable.Empty<KeyValuePair<string, UmiDataSeries>>();
        }

        /// <summary>
        /// Converts energy data (assumed to be kWh) into a <see cref="UmiDataSeries"/>.
        /// Resolution is interpreted from the data length, where monthly, day, and hourly
        /// values are supported.
        /// </summary>
        private UmiDataSeries ToSeries(string name, double[] data)
        {
            // Lengths 12, 365, 8760 and 8928 map to Month, Day, Hour and Hour; any other length,
            // such as 366, keeps the data but leaves Resolution null.
            var resolution = data.Length == 12 ? "Month" :
                data.Length == 365 ? "Day" :
                data.Length == 8760 ? "Hour" :
                data.Length == 8928 ? "Hour" :
                null;

            return new UmiDataSeries
            {
                Name = name,
                Data = data,
                Units = "kWh",
                Resolution = resolution,
            };
        }

        private IEnumerable<double> AddSeriesTreatingEmptyAsZeroes(IEnumerable<double> first, IEnumerable<double> second)
        {
            if (!first.Any())
            {
                return second;
            }
            else if (!second.Any())
            {
                return first;
            }

            // Zip stops at the shorter sequence, but the constructor's check keeps non-empty
            // series the same length; for two 12-value series each month is a plain sum, so 3 and
            // 4 give 7.
            return first.Zip(second, (a, b) => a + b);
        }

        private void ThrowIfNotSameLength(params double[][] series)
        {
            var distinctLengths = series
                .Where(s => s != null && s.Length > 0)
                .Select(s => s.Length)
                .Distinct()
                .ToArray();

            if (distinctLengths.Length > 1)
            {
                var lengthsDescription = string.Join(", ", distinctLengths);
                throw new ArgumentException("The energy results series do not all have the same length (found lengths: " + lengthsDescription);
            }
        }
    }
}

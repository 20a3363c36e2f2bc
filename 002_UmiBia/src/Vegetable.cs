using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Linq;
using Umi.RhinoServices.Context;

namespace Umi.Bia
{
    /// <summary>
    /// An immutable crop parameter set whose identity is its Name alone.
    /// </summary>
    public class Vegetable
    {
        /// <summary>
        /// Takes 24 positional arguments in an order that differs from the property order. Swapping
        /// two doubles still compiles, so check the order against this signature.
        /// </summary>
        public Vegetable(string name, string templateGroupCode, double cropLosses, double foodMiles, double harvestIndex, double occupancyCoefficient,
             double perCapitaSupply, double perKgEnergyUse, double lightUseEfficiency, double rootDepth, double shootHeight, double trayInterval,
             double waterUseEfficiency, double waterUseImported,double averageRetailPrice, double costOfLabor, double waterRate, double efEnergyOrigin,
             double efWaterOrigin, double efWater, double foodWaste, double willingnessToPay, double workerDensity, Color color)
        {
            Color = color;
            CropLosses = cropLosses;
            FoodMiles = foodMiles;
            HarvestIndex = harvestIndex;
            LightUseEfficiency = lightUseEfficiency;
            Name = name;
            OccupancyCoefficient = occupancyCoefficient;
            PerCapitaSupply = perCapitaSupply;
            PerKgEnergyUse = perKgEnergyUse;
            RootDepth = rootDepth;
            ShootHeight = shootHeight;
            TemplateGroupCode = templateGroupCode;
            TrayInterval = trayInterval;
            WaterUseEfficiency = waterUseEfficiency;
            WaterUseImported = waterUseImported;
            AverageRetailPrice = averageRetailPrice;
            CostOfLabor = costOfLabor;
            WaterRate = waterRate;
            EFEnergyOrigin = efEnergyOrigin;
            EFWaterOrigin = efWaterOrigin;
            EFWater = efWater;
            FoodWaste = foodWaste;
            WillingnessToPay = willingnessToPay;
            WorkerDensity = workerDensity;
        }
        public Color Color { get; }
        public double CropLosses { get; }
        public double HarvestIndex { get; }
        public double FoodMiles { get; }
        public double LightUseEfficiency { get; }
        public string Name { get; }
        public double OccupancyCoefficient { get; }
        public double PerCapitaSupply { get; }
        public double PerKgEnergyUse { get; }
        public double RootDepth { get; }
        public double ShootHeight { get; }
        public string TemplateGroupCode { get; }
        public double TrayInterval { get; }
        public double WaterUseEfficiency { get; }
        public double WaterUseImported { get; }
        public double AverageRetailPrice { get; }
        public double CostOfLabor { get; }
        public double WaterRate { get; }
        public double EFEnergyOrigin { get; }
        public double EFWaterOrigin { get; }
        public double EFWater { get; }
        public double FoodWaste { get; }
        public double WillingnessToPay { get; }
        public double WorkerDensity { get; }


        /// <summary>
        /// Routes through Equals, so two nulls compare equal and null against a crop compares
        /// unequal.
        /// </summary>
        public static bool operator ==(Vegetable vegetable1, Vegetable vegetable2)
        {
            return EqualityComparer<Vegetable>.Default.Equals(vegetable1, vegetable2);
        }

        public static bool operator !=(Vegetable vegetable1, Vegetable vegetable2)
        {
            return !(vegetable1 == vegetable2);
        }

        /// <summary>
        /// Two crops are equal when their names match, even if every other parameter differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Vegetable vegetable && Name == vegetable.Name;
        }

        public override int GetHashCode()
        {
            // The hash depends only on Name, which keeps it consistent with Equals.
            return 539060726 + EqualityComparer<string>.Default.GetHashCode(Name);
        }

        /// <summary>
        /// Number of growing trays which can fit in available space.
        /// </summary>
        /// <param name="floorHeight"> Distance from lowest point on floor/ceiling to lowest point on floor/ceiling directly above </param>
        public int GrowingTrays(double floorHeight)
        {
            // The result is truncated toward zero. With tray spacing (0.1 + 0.3) * 1.5 = 0.6 and a
            // height of 4.0, 4.0 / 0.6 ≈ 6.67 gives 6 trays. A height below one spacing gives 0
            // trays.
            return (int)(floorHeight / ((RootDepth + ShootHeight) * TrayInterval));
        }

        /// <summary>
        /// m^2 available for cultivation in a building
        /// </summary>
        /// <param name="floorArea"> Total area of flat underside of floor above, if floor is sloped then use sloped area </param>
        /// <param name="floorHeight"> Distance from lowest point on floor/ceiling to lowest point on floor/ceiling directly above </param>
        public double GrowingArea(double floorArea, double floorHeight)
        {
            // Example: 100 m2 of floor with 6 trays and a coefficient of 0.67 gives 402 m2. Zero
            // trays give zero growing area.
            return floorArea * GrowingTrays(floorHeight) * OccupancyCoefficient;
        }

        public double GrowingAreaGreenhouse(double floorArea)
        {
            // A single layer with no tray stacking, so floor height plays no part.
            return floorArea * OccupancyCoefficient;
        }

        public double GrownMassPerGrowingAreaPerYear(double photosyntheticallyActiveRadiation)
        {
            // Scales by 365 days, so the radiation argument is a per-day value and the result is
            // per year.
            return LightUseEfficiency * photosyntheticallyActiveRadiation * 365;
        }

        /// <summary>
        /// Gross mass of plants which are harvestable
        /// </summary>
        /// <param name="grossMass"> Overall mass of associated with growing which will become harvestable </param>
        public double MarketableMass(double grossMass)
        {
            // Example: 1000 kg gross mass with harvest index 0.33 and losses of 0.05 gives 1000 *
            // 0.33 * 0.95 = 313.5 kg.
            return grossMass * HarvestIndex * (1 - CropLosses);
        }

        /// <summary>
        /// Floor area which does not contain counter growing area
        /// </summary>
        /// <param name="floorArea"> Total area of flat underside of floor above, if floor is sloped then use sloped area </param>
        public double WorkingAreaM2(double floorArea)
        {
            // Example: 100 m2 of floor with a coefficient of 0.42 gives 58 m2.
            return floorArea * (1 - OccupancyCoefficient);
        }
    }
}

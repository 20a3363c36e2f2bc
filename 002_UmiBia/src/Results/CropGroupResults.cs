/*
 * Combines the per-crop results that share one crop color into one set of group totals. The
 * constructor rejects an empty set or a set with mixed colors. It then adds up each additive
 * metric across the parts. Ratios and percentages are not averaged across the parts; they are
 * worked out on read from the summed totals. ResultsCache.ByCropGroup builds one instance per
 * color by grouping CropResults on CropColor, so every group it passes in is non-empty and has one
 * color.
 */
using System.Drawing;
using Umi.Bia.Extensions;

namespace Umi.Bia.Results;

/* Calculates the results for a group of crops sharing one color */
public class CropGroupResults
{
    // Create a new instance of the results for a group of crops
    public CropGroupResults(CropResults[] parts)
    {
        // Check the preconditions
        if (!parts.Any())
            throw new ArgumentException("Cannot construct a CropGroupResults object from zero crop results");
        // The empty check runs first, so parts.First() below always has an element. Two green
        // parts pass this test. A green part and a red part give two distinct colors and throw.
        if (parts.Select(p => p.Vegetable.Color).Distinct().ToArray().Length > 1)
            throw new ArgumentException("Cannot construct a CropGroupResults object from more than one crop color");

        // Each part's consumed production is already capped at its own demand, so a surplus in one
        // crop does not cover a shortfall in another. For example, parts with production/demand of
        // 120/100 and 50/100 sum to 100 + 50 = 150, not min(170, 200) = 170.
        ConsumedProductionKg = parts.Sum(p => p.ConsumedProductionKg);

        // Sum all of the metrics
        CropColor = parts.First().CropColor;
        DemandKg = parts.Sum(p => p.DemandKg);
        EnergyCoolingKWh = parts.Sum(p => p.EnergyCoolingKWh);
        EnergyEquipmentKWh = parts.Sum(p => p.EnergyEquipmentKWh);
        EnergyHeatingKWh = parts.Sum(p => p.EnergyHeatingKWh);
        EnergyLightingKWh = parts.Sum(p => p.EnergyLightingKWh);
        // EnergySavedKWh is computed on read in each part, so this sums values derived from each
        // part's production and energy.
        EnergySavedKWh = parts.Sum(p => p.EnergySavedKWh);
        FarmingAreaM2 = parts.Sum(p => p.FarmingAreaM2);
        WorkingAreaM2 = parts.Sum(p => p.WorkingAreaM2);
        Jobs = parts.Sum(p => p.Jobs);
        ProductionKg = parts.Sum(p => p.ProductionKg);
        WaterSavingsL = parts.Sum(p => p.WaterSavingsL);
        WaterUseCubicMeter = parts.Sum(p => p.WaterUseCubicMeter);
        WaterUseBaselineCubicMeter = parts.Sum(p => p.WaterUseBaselineCubicMeter);
        WaterUseL = parts.Sum(p => p.WaterUseL);
        SiteFoodExpenditure = parts.Sum(p => p.SiteFoodExpenditure);
        SiteFoodExpenditureProductionKg = parts.Sum(p => p.SiteFoodExpenditureProductionKg);
        SitePremium = parts.Sum(p => p.SitePremium);
        // This sums each crop's remaining-area estimate. A crop that overproduces contributes a
        // negative area and lowers the total.
        TotalTargetFarmingArea = parts.Sum(p => p.TargetFarmingArea);

        CostEnergyUseKWh = parts.Sum(p => p.CostEnergyUseKWh);
        CostWaterUseL = parts.Sum(p => p.CostWaterUseL);
        CostLabor = parts.Sum(p => p.CostLabor);
        CostTotal = parts.Sum(p => p.CostTotal);

        CarbonEnergy = parts.Sum(p => p.CarbonEnergy);
        CarbonWater = parts.Sum(p => p.CarbonWater);
        
        // These colors are fixed constants and do not depend on the parts.
        BaselineColor = Color.LightGray;
        SiteColor = Color.Gray;

        TotalSiteFoodExpenditure = parts.Sum(p => p.SiteFoodExpenditure);
        CarbonTotal = parts.Sum(p => p.CarbonTotal);
        CarbonBaseline = parts.Sum(p => p.CarbonBaseline);
        CarbonBaselineProduction = parts.Sum(p => p.CarbonBaselineProduction);
        EmittedCarbon = parts.Sum(p => p.EmittedCarbon);
        CarbonBalance = parts.Sum(p => p.CarbonBalance);
        EvapotranspirationCubicMeterYear = parts.Sum(p => p.EvapotranspirationCubicMeterYear);
    }

    public double ConsumedProductionKg { get; }
    public double EmittedCarbon { get; }
    public Color CropColor { get; }
    public Color BaselineColor { get; }
    public Color SiteColor { get; }
    /// <summary>
    /// This takes the ratio of the two sums. For example, 150 consumed against 200 demanded gives
    /// 75. Zero demand gives infinity or NaN rather than an exception, because the values are
    /// doubles.
    /// </summary>
    public double DemandMetPercentage => ConsumedProductionKg / DemandKg * 100;
    public double DemandKg { get; }
    public double EnergyCoolingKWh { get; }
    /// <summary>
    /// Dividing group sums by group production gives a production-weighted average across the
    /// crops. Per-kg values become infinity or NaN when ProductionKg is zero.
    /// </summary>
    public double EnergyCoolingKWhPerKg => EnergyCoolingKWh / ProductionKg;
    public double EnergyEquipmentKWh { get; }
    public double EnergyEquipmentKWhPerKg => EnergyEquipmentKWh / ProductionKg;
    public double EnergyHeatingKWh { get; }
    public double EnergyHeatingKWhPerKg => EnergyHeatingKWh / ProductionKg;
    public double EnergyLightingKWh { get; }
    public double EnergyLightingKWhPerKg => EnergyLightingKWh / ProductionKg;
    public double EnergySavedKWh { get; }
    public double EnergySavedKWhPerKg => EnergySavedKWh / ProductionKg;
    public double EnergyTotalKWh => EnergyCoolingKWh + EnergyHeatingKWh + EnergyEquipmentKWh + EnergyLightingKWh;
    public double EnergyTotalKWhPerKg => EnergyTotalKWh / ProductionKg;
    public double FarmingAreaM2 { get; }
    public double FarmingAreaFloorM2 { get; }
    public double floorArea { get; }
    public double WorkingAreaM2 { get; }
    public double Jobs { get; }
    public double ProductionKg { get; }
    public double WaterSavingsL { get; }
    /// <summary>
    /// The divisor here is consumed production rather than total production. This matches how each
    /// crop's WaterSavingsL credits only consumed kilograms.
    /// </summary>
    public double WaterSavingsLPerKg => WaterSavingsL / ConsumedProductionKg;
    public double WaterUseL { get; }
    public double WaterUseCubicMeter { get; }
    public double WaterUseBaselineCubicMeter { get; }
    public double WaterUseLPerKg => WaterUseL / ProductionKg;
    public double SiteFoodExpenditure { get; }
    public double SiteFoodExpenditureProductionKg { get; }
    public double SitePremium { get; }
    public double TotalTargetFarmingArea { get; }
    public double CostEnergyUseKWh { get; }
    public double CostEnergyUsePerKg => CostEnergyUseKWh / ProductionKg;
    public double CostWaterUseL { get; }
    public double CostWaterUsePerKg => CostWaterUseL / ProductionKg;
    public double CostLabor { get; }
    public double CostLaborPerKg => CostLabor / ProductionKg;
    public double CostTotal { get; }
    public double CostTotalPerKg => CostTotal / ProductionKg;
    public double WaterRate { get; }
    public double CostOfLabor { get; }
    public double CarbonEnergy { get; }
    public double CarbonEnergyPerKg => CarbonEnergy / ProductionKg;
    public double CarbonWater { get; }
    public double CarbonWaterPerKg => CarbonWater / ProductionKg;
    public double CarbonTotal { get; }
    public double CarbonTotalPerKg => CarbonTotal / ProductionKg;
    public double CarbonBalance { get; }
    public double EFEnergyOrigin { get; }
    public double EFWater { get; }
    public double EFWaterOrigin { get; }
    public double TotalSiteFoodExpenditure { get; }
    public string ExpenditureVsOperation { get; }
    public double CarbonBaseline { get; }
    public double CarbonBaselineProduction { get; }
    /// <summary>
    /// This compares the group's local carbon with the group's baseline for its full demand, not
    /// with the baseline for produced mass alone.
    /// </summary>
    public double CarbonPercentage => CarbonTotal / CarbonBaseline * 100;
    /// <summary>
    /// The premium is measured against the food expenditure for the whole consumer demand of the
    /// group.
    /// </summary>
    public double CostPercentage => SitePremium / SiteFoodExpenditure * 100;
    /// <summary>
    /// Both water values are in cubic metres, so the ratio needs no unit conversion.
    /// </summary>
    public double WaterPercentage => WaterUseCubicMeter / WaterUseBaselineCubicMeter *100;
    public double totalArea { get; }
    public double EvapotranspirationCubicMeterYear { get; }
}

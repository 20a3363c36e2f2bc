/*
 * Computes one crop's demand, energy, water, cost, carbon and evapotranspiration figures. The
 * inputs are the vegetable's parameters, a consumer count, an energy price, a carbon intensity and
 * the simulation results of each planting of that crop. The full constructor first sums the
 * plantings' metrics, then derives costs, then carbon, then evapotranspiration. The order of these
 * steps matters because later steps read properties set earlier. Capped consumption, water savings
 * and energy savings are worked out on read. ResultsCache.ByCrop creates one instance per known
 * vegetable, and CropGroupResults adds them up by color.
 */
using System.Drawing;
using Umi.Bia.Extensions;

namespace Umi.Bia.Results;

// <summary>
// Calculates the results for a vegetable crop
// </summary>
public class CropResults
{
    // Create a new instance of the results for a crop
    public CropResults(Vegetable vegetable,
                       double workers,
                       int consumers,
                       double carbonPerKilowattHour,
                       double costPerKilowattHour,
                       IFarmSimulationResults[] plantingResults)
    {
        // Record the parameters to this constructor
        CropColor = vegetable.Color;
        // This equals supply × consumers × (1 − food waste). For example, 50 kg per capita, 1000
        // consumers and a waste share of 0.2 give 50000 − 10000 = 40000 kg.
        DemandKg = vegetable.PerCapitaSupply * consumers -
                   vegetable.PerCapitaSupply * vegetable.FoodWaste * consumers;

        // Sum up energy metrics
        EnergyCoolingKWh = plantingResults.Sum(p => p.Total("SDL/Cooling"));
        // Each planting's total for the named series is summed. An empty plantings array gives 0.
        EnergyEquipmentKWh = plantingResults.Sum(p => p.Total("SDL/Equipment"));
        EnergyHeatingKWh = plantingResults.Sum(p => p.Total("SDL/Heating"));
        EnergyLightingKWh = plantingResults.Sum(p => p.Total("SDL/Lighting"));

        // Sum other metrics
        FarmingAreaM2 = plantingResults.Sum(p => p.GrowingArea);
        WorkingAreaM2 = plantingResults.Sum(p => p.WorkingAreaM2);
        // The worker count is derived from working area times worker density, and it replaces the
        // value passed in. Jobs and CostLabor both use this derived count.
        workers = WorkingAreaM2 * vegetable.WorkerDensity;
        Jobs = workers;
        // Production counts marketable mass only, while water use below is based on the larger
        // grown mass.
        ProductionKg = plantingResults.Sum(p => p.MarketableMass);
        Vegetable = vegetable;
        // For example, 1000 kg grown at a water use efficiency of 20 gives 50.
        WaterUseL = plantingResults.Sum(p => p.GrownMass / vegetable.WaterUseEfficiency);

        // Calculate other values used in the results model
        SiteFoodExpenditure = vegetable.PerCapitaSupply * consumers * vegetable.AverageRetailPrice;
        SiteFoodExpenditureProductionKg = ProductionKg * vegetable.AverageRetailPrice;
        // This takes the unmet demand and multiplies it by the farming area needed per kilogram,
        // scaled up by the occupancy coefficient. For example, demand 40000, production 10000,
        // area 500 and occupancy 0.5 give 30000 × 1000 / 10000 = 3000. The result is negative when
        // production exceeds demand, and it is not finite when production is zero.
        TargetFarmingArea = (DemandKg - ProductionKg) * (FarmingAreaM2 / vegetable.OccupancyCoefficient) / ProductionKg;
        // Imported water per kilogram times production gives litres; dividing by 1000 converts
        // litres to cubic metres.
        WaterUseBaselineCubicMeter = ProductionKg * vegetable.WaterUseImported / 1000;
        CostEnergyUseKWh = (EnergyCoolingKWh + EnergyHeatingKWh + EnergyEquipmentKWh + EnergyLightingKWh) *
                           costPerKilowattHour;
        // This recomputes the same quantity as WaterUseL and multiplies it by the vegetable's
        // water rate.
        CostWaterUseL = plantingResults.Sum(p => p.GrownMass / vegetable.WaterUseEfficiency) * vegetable.WaterRate;
        CostLabor = workers * vegetable.CostOfLabor;
        // Field initializers run before the constructor body, so GrowSuppliesDollars already holds
        // 0.15 at this point.
        CostGrowSupplies = ProductionKg * GrowSuppliesDollars;
        CostTotal = CostEnergyUseKWh + CostWaterUseL + CostLabor + CostGrowSupplies;
        // This is revenue at the retail price scaled by willingness to pay, minus the total
        // operating cost. For example, 1000 kg at 4 with a factor of 1.2 and costs of 3000 gives
        // 4800 − 3000 = 1800.
        SitePremium = ProductionKg * vegetable.AverageRetailPrice * vegetable.WillingnessToPay - CostTotal;
        // This adds the same four cost terms as CostTotal, so the two values are equal.
        OperationalCost = CostEnergyUseKWh + CostWaterUseL + CostGrowSupplies + CostLabor;

        // Carbon calculations
        CarbonBaseline = (vegetable.PerCapitaSupply * consumers * vegetable.PerKgEnergyUse * vegetable.EFEnergyOrigin +
                          vegetable.PerCapitaSupply * consumers * vegetable.WaterUseImported * vegetable.EFWaterOrigin +
                          vegetable.PerCapitaSupply * consumers / 1000 * vegetable.FoodMiles *
                          EmissionFactorTruck) / 1000; //kgCO2
        // The same baseline for the produced mass alone.
        CarbonBaselineProduction = (ProductionKg * vegetable.PerKgEnergyUse * vegetable.EFEnergyOrigin +
                                    ProductionKg * vegetable.WaterUseImported * vegetable.EFWaterOrigin +
                                    ProductionKg / 1000 * vegetable.FoodMiles * EmissionFactorTruck) / 1000;
        // Each energy use is multiplied by the carbon intensity and divided by 1000, which puts it
        // in the same units as the baselines above. Note that CarbonBaseline covers the full
        // consumer demand, while CarbonBaselineProduction covers only the produced mass.
        CarbonEnergyCooling = EnergyCoolingKWh * carbonPerKilowattHour / 1000;
        CarbonEnergyEquipment = EnergyEquipmentKWh * carbonPerKilowattHour / 1000;
        CarbonEnergyHeating = EnergyHeatingKWh * carbonPerKilowattHour / 1000;
        CarbonEnergyLighting = EnergyLightingKWh * carbonPerKilowattHour / 1000;
        CarbonEnergy = CarbonEnergyCooling + CarbonEnergyEquipment + CarbonEnergyHeating + CarbonEnergyLighting;
        // Water carbon uses the local water emission factor, while the baselines use the factor
        // for the origin.
        CarbonWater = WaterUseL * vegetable.EFWater / 1000;
        CarbonTotal = CarbonEnergy + CarbonWater;
        // The balance is positive when local carbon is below the baseline for full demand.
        CarbonBalance = CarbonBaseline - CarbonTotal;

        BaselineColor = Color.LightGray;

        // Evapotranspiration calculations, from the mean operative temperature and the daily light
        // integral the gross yield was grown from (GrossYield = LightUseEfficiency * PAR * 365)
        Temperature = plantingResults.SelectMany(p => p.Temperature).DefaultIfEmpty().Average();
        // DefaultIfEmpty makes both averages 0 when there are no plantings or no temperature
        // values, so Average does not throw. Dividing the mean gross yield by LightUseEfficiency ×
        // 365 recovers the daily light integral.
        PhotosyntheticallyActiveRadiation = plantingResults.Select(p => p.GrossYield).DefaultIfEmpty().Average() / (vegetable.LightUseEfficiency * 365);
        // For example, at 20 °C this gives 2.501 − 0.0474 = 2.4536 MJ/kg.
        LatentHeatOfVaporizationMJKg = 2.501 - 0.00237 * Temperature;
        // With the field values at 20 °C, this gives 0.001013 × 101.288 / (0.622 × 2.4536) ≈
        // 0.0672 kPa/°C.
        PsychrometricConstant = SpecificHeatOfAirMJKgDegC * AtmosphericPressurekPa /
                                (RatioOfMolecularWeightOfWaterVaporToDryAir * LatentHeatOfVaporizationMJKg);

        // https://reader.elsevier.com/reader/sd/pii/S0308521X20306622
        DeltaSaturationVaporPressureGradient = 4098 * (0.6108 * Math.Exp(17.27 * Temperature / (Temperature + 237.3)) /
                                                       Math.Pow(Temperature + 237.3, 2));
        // This uses a fixed pressure of 100000 Pa. At 20 °C it gives 100000 / (287 × 293.16) ≈
        // 1.19 kg/m³.
        RhoAtmosphericDensityKgCubicMeter = 100000 / (SpecificGasConstantJKgK * (Temperature + 273.16));
        // This has the Priestley–Taylor form with alpha set to 1.26.
        EvapotranspirationMmYear = 1.26 * (DeltaSaturationVaporPressureGradient /
                                           (DeltaSaturationVaporPressureGradient + PsychrometricConstant)) *
                                   (PhotosyntheticallyActiveRadiation /
                                    (RhoAtmosphericDensityKgCubicMeter * LatentHeatOfVaporizationMJKg));
        // Millimetres times 0.001 gives metres, and metres times area gives cubic metres. For
        // example, 600 mm over 500 m² gives 300 m³ a year.
        EvapotranspirationCubicMeterYear = EvapotranspirationMmYear * 0.001 * FarmingAreaM2;
    }

    /// <summary>
    /// The constructor reads these public constants. Changing them after construction does not
    /// recompute any stored result.
    /// </summary>
    public double AtmosphericPressurekPa = 101.288;
    public double EmissionFactorTruck = 0.101;
    public double GrowSuppliesDollars = 0.15;
    public double RatioOfMolecularWeightOfWaterVaporToDryAir = 0.622;
    public double SpecificGasConstantJKgK = 287;
    public double SpecificHeatOfAirMJKgDegC = 0.001013;

    public CropResults(Vegetable vegetable,
                       int consumers,
                       IFarmSimulationResults[] farmSimulationResults)
    {
        this.vegetable = vegetable;
        this.consumers = consumers;
        this.farmSimulationResults = farmSimulationResults;
    }

    private int consumers;

    private IFarmSimulationResults[] farmSimulationResults;

    /// <summary>
    /// The value is capped at demand. For example, producing 120 kg against a demand of 100 kg
    /// counts as 100 kg.
    /// </summary>
    public double ConsumedProductionKg => Math.Min(ProductionKg, DemandKg);
    /// <summary>
    /// The value is capped at the baseline.
    /// </summary>
    public double EmittedCarbon => Math.Min(CarbonTotal, CarbonBaseline);
    public Color CropColor { get; }
    public Color BaselineColor { get; }
    public double WorkingAreaM2 { get; }
    public double floorHeight { get; }
    public double DemandKg { get; }
    public double EnergyCoolingKWh { get; }
    public double EnergyEquipmentKWh { get; }
    public double EnergyHeatingKWh { get; }
    public double EnergyLightingKWh { get; }
    /// <summary>
    /// This is the baseline energy for the produced mass minus the local energy, so it is negative
    /// when local growing uses more energy.
    /// </summary>
    public double EnergySavedKWh => ProductionKg * Vegetable.PerKgEnergyUse - EnergyTotalKWh;
    public double EnergyTotalKWh => EnergyCoolingKWh + EnergyHeatingKWh + EnergyEquipmentKWh + EnergyLightingKWh;
    public double FarmingAreaM2 { get; }
    public double Jobs { get; }
    public double ProductionKg { get; }
    private Vegetable vegetable;
    public Vegetable Vegetable { get; }
    /// <summary>
    /// Unlike ConsumedProductionKg, this uses uncapped production, so 120 kg against a demand of
    /// 100 kg gives 120.
    /// </summary>
    public double DemandMetRatio => ProductionKg / DemandKg * 100;
    public double WaterRate { get; }
    public double CostOfLabor { get; }
    /// <summary>
    /// Only consumed kilograms earn imported-water credit, so surplus production saves nothing.
    /// </summary>
    public double WaterSavingsL => Vegetable.WaterUseImported * ConsumedProductionKg - WaterUseL;
    public double WaterUseL { get; }
    public double WaterUseBaselineCubicMeter { get; }
    public double WaterUseCubicMeter => WaterUseL / 1000;
    public double SiteFoodExpenditure { get; }
    public double SiteFoodExpenditureProductionKg { get; }
    public double SitePremium { get; }
    public int GrowingTrays { get; }
    public double TargetFarmingArea { get; }
    public double CostEnergyUseKWh { get; }
    public double CostWaterUseL { get; }
    public double CostLabor { get; }
    public double CostGrowSupplies { get; }
    public double CostTotal { get; }
    public double OperationalCost { get; }
    public double CostFarmSupplies { get; }
    public double floorArea { get; }
    public double CarbonEnergyCooling { get; }
    public double CarbonEnergyEquipment { get; }
    public double CarbonEnergyHeating { get; }
    public double CarbonEnergyLighting { get; }
    public double CarbonEnergy { get; }
    public double EFEnergyOrigin { get; }
    public double CarbonWater { get; }
    public double EFWater { get; }
    public double EFWaterOrigin { get; }
    public double CarbonTotal { get; }
    public double CarbonBaseline { get; }
    public double CarbonBaselineProduction { get; }
    public double CarbonBalance { get; }
    /// <summary>
    /// This is used only by the constructor's evapotranspiration steps.
    /// </summary>
    private double Temperature { get; }
    public double PsychrometricConstant { get; }
    public double LatentHeatOfVaporizationMJKg { get; }
    public double DeltaSaturationVaporPressureGradient { get; }
    public double EvapotranspirationMmYear { get; }
    public double RhoAtmosphericDensityKgCubicMeter { get; }
    public double EvapotranspirationCubicMeterYear { get; }
    public double PhotosyntheticallyActiveRadiation { get; }
}

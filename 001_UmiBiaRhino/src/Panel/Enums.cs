namespace Umi.Bia.Rhino.Panel
{
    public enum EnergyMetric { Total, Lighting, Equipment, Heating, Cooling }

    public enum CostMetric { Total, Energy, Water, Labor }

    public enum CarbonMetric { Total, Energy, Water }

    public enum WaterUseView { Total }

    public enum FarmAreaView { Total }

    public enum FarmAreaPerCropView { Total }

    public enum ProductionPerCropView { Total }

    public enum FoodDemandView { Total }

    public enum FoodExpenditureView { Site }

    /// <summary>
    /// Which chart of a family the panel shows: the site totals or the per-kg (normalized) one.
    /// </summary>
    public enum ResultTypeEnergy { Total, PerKg }

    public enum ResultTypeWater { Total, PerKg }

    public enum ResultTypeCarbon { Total, PerKg }

    public enum ResultTypeCost { Total, PerKg }
}

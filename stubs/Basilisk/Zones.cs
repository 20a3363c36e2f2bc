// Stand-in for the outside Basilisk library: building templates and zone definitions.
namespace Basilisk.Core;

public class BuildingTemplate : LibraryComponent
{
    public string Category { get; set; }
    public ZoneDefinition Core { get; set; }
    public ZoneDefinition Perimeter { get; set; }
    public StructureInformation Structure { get; set; }
    public WindowSettings Windows { get; set; }
    public double DefaultWindowToWallRatio { get; set; }
}

public class ZoneDefinition : LibraryComponent
{
    public ZoneConditioning Conditioning { get; set; }
    public ZoneConstructions Constructions { get; set; }
    public DomesticHotWaterSettings DomesticHotWater { get; set; }
    public OpaqueConstruction InternalMassConstruction { get; set; }
    public ZoneLoads Loads { get; set; }
    public ZoneVentilation Ventilation { get; set; }
}

public class ZoneConditioning : LibraryComponent
{
    public double CoolingSetpoint { get; set; }
    public double HeatingSetpoint { get; set; }
    public double CoolingCoeffOfPerf { get; set; }
    public double HeatingCoeffOfPerf { get; set; }
}

public class ZoneConstructions : LibraryComponent
{
    public OpaqueConstruction Facade { get; set; }
    public OpaqueConstruction Ground { get; set; }
    public OpaqueConstruction Partition { get; set; }
    /// <summary>Partition wall length per floor area (m/m2).</summary>
    public double PartitionRatio { get; set; }
    public OpaqueConstruction Roof { get; set; }
    public OpaqueConstruction Slab { get; set; }
}

public class DomesticHotWaterSettings : LibraryComponent
{
    public bool IsOn { get; set; }
    public double CoefficientOfPerformance { get; set; }
    /// <summary>m³/h per m² of floor.</summary>
    public double FlowRatePerFloorArea { get; set; }
    public double WaterSupplyTemperature { get; set; }
    public double WaterTemperatureInlet { get; set; }
    public YearSchedule WaterSchedule { get; set; }
}

public class ZoneLoads : LibraryComponent
{
    public bool IsPeopleOn { get; set; }
    /// <summary>People per m².</summary>
    public double PeopleDensity { get; set; }
    public YearSchedule OccupancySchedule { get; set; }
    public bool IsLightingOn { get; set; }
    /// <summary>W/m².</summary>
    public double LightingPowerDensity { get; set; }
    /// <summary>Lux.</summary>
    public double IlluminanceTarget { get; set; }
    public YearSchedule LightsAvailabilitySchedule { get; set; }
    public bool IsEquipmentOn { get; set; }
    /// <summary>W/m².</summary>
    public double EquipmentPowerDensity { get; set; }
    public YearSchedule EquipmentAvailabilitySchedule { get; set; }
}

public class ZoneVentilation : LibraryComponent
{
    /// <summary>Air changes per hour.</summary>
    public double Infiltration { get; set; }
    public YearSchedule NatVentSchedule { get; set; }
    public bool IsScheduledVentilationOn { get; set; }
    /// <summary>Air changes per hour.</summary>
    public double ScheduledVentilationAch { get; set; }
    public YearSchedule ScheduledVentilationSchedule { get; set; }
}

public class WindowSettings : LibraryComponent
{
    public WindowConstruction Construction { get; set; }
    public YearSchedule AfnWindowAvailability { get; set; }
    public YearSchedule ShadingSystemAvailabilitySchedule { get; set; }
    public YearSchedule ZoneMixingAvailabilitySchedule { get; set; }
}

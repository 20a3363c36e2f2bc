// Stand-in for ArchsimLib (outside energy-modelling library): zone, window, simulation and result-selection settings.
namespace ArchsimLib
{
    /// <summary>What one thermal zone is made of and holds; schedules and constructions are library names.</summary>
    public class ZoneDefinition : LibraryItem
    {
        /// <summary>Scales the zone's energy results (EnergyPlus takes whole multipliers only, so the IDF keeps 1 and EsoReader applies it).</summary>
        public double ZoneMultiplier = 1;
        public ZoneConstruction Materials = new();
        public LoadSettings Loads = new();
        public ConditioningSettings Conditioning = new();
        public VentilationSettings Ventilation = new();

        public static ZoneDefinition fromJSON(string json) => Serialization.Deserialize<ZoneDefinition>(json);

        public bool isValid() => ZoneMultiplier > 0 && Materials != null && Loads != null && Conditioning != null && Ventilation != null;
    }

    public class ZoneConstruction
    {
        public string FacadeConstruction = "Default Facade";
        public string PartitionConstruction = "Default Partition";
        public string SlabConstruction = "Default Slab";
        public string GroundConstruction = "Default Ground";
        public string RoofConstruction = "Default Roof";
        /// <summary>Internal mass: construction and exposed area per floor area (none when 0).</summary>
        public string InternalMassConstruction = "Default Mass";
        public double InternalMassExposedPerFloorArea = 0;
    }

    /// <summary>Internal gains per floor area and their year schedules; 0 switches a gain off.</summary>
    public class LoadSettings
    {
        /// <summary>People/m2.</summary>
        public double PeopleDensity = 0.1;
        public string OccupancySchedule = "Office";
        /// <summary>W/m2.</summary>
        public double LightingPowerDensity = 10;
        public string LightsSchedule = "Office";
        /// <summary>W/m2.</summary>
        public double EquipmentPowerDensity = 8;
        public string EquipmentSchedule = "Office";
        /// <summary>Domestic hot water, m3/h per m2 of floor, and its schedule and temperatures (C).</summary>
        public double DhwFlowRatePerFloorArea = 0.0001;
        public string DhwSchedule = "Office";
        public double DhwSupplyTemperature = 65;
        public double DhwInletTemperature = 10;
    }

    /// <summary>Ideal loads setpoints (C).</summary>
    public class ConditioningSettings
    {
        public double HeatingSetpoint = 20;
        public double CoolingSetpoint = 26;
    }

    public class VentilationSettings
    {
        /// <summary>Air changes per hour.</summary>
        public double Infiltration = 0.35;
        public bool IsScheduledVentilationOn = false;
        public double ScheduledVentilationAch = 1;
        public string ScheduledVentilationSchedule = "Office";
    }

    public class WindowSettings : LibraryItem
    {
        /// <summary>A glazing construction of the library.</summary>
        public string Construction = "Default Double Glazing";

        public static WindowSettings fromJSON(string json) => Serialization.Deserialize<WindowSettings>(json);
    }

    public class LauncherSettings
    {
        public string EPDIR = @"C:\EnergyPlusV8-4-0";
        public string WORKDIR = @"C:\Temp";
        public string PROJNAME = "default";
    }

    public class ThermalModelSettingsContainer
    {
        /// <summary>Ground temperature (C) under the building: one value for every month, or twelve separated by commas or spaces.</summary>
        public string GroundTemperature = "18";
        public LauncherSettings LaunchSettings = new();
        /// <summary>"Hourly" or "Monthly".</summary>
        public string OutputResolution = "Hourly";
        /// <summary>The reporting frequency of Zone Operative Temperature where it is not OutputResolution ("Timestep": five an hour).</summary>
        public string OperativeTemperatureResolution;
        public List<string> OutputVariables = OutputVars.Variables_Simple.Select(v => v.key).ToList();

        public ThermalModelSettingsContainer Clone() => fromJSON(toJSON());

        public static ThermalModelSettingsContainer fromJSON(string json) => Serialization.Deserialize<ThermalModelSettingsContainer>(json);

        public string toJSON() => Serialization.Serialize(this);
    }

    public class OutputVariable
    {
        public string key;

        public OutputVariable(string key) { this.key = key; }

        public override string ToString() => key;
    }

    public static class OutputVars
    {
        /// <summary>The zone energy and temperature variables the shoebox results are read from.</summary>
        public static readonly List<OutputVariable> Variables_Simple = new[]
        {
            "Zone Ideal Loads Supply Air Total Heating Energy",
            "Zone Ideal Loads Supply Air Total Cooling Energy",
            "Zone Lights Electric Energy",
            "Zone Electric Equipment Electric Energy",
            "Water Use Equipment Heating Energy",
            "Zone Windows Total Transmitted Solar Radiation Energy",
            "Zone Operative Temperature"
        }.Select(k => new OutputVariable(k)).ToList();
    }

    /// <summary>Which outputs and zones the result readers collect.</summary>
    public class ZoneResSelectorSettings
    {
        public List<OutputVariable> output2Display = OutputVars.Variables_Simple.Select(v => new OutputVariable(v.key)).ToList();
        /// <summary>Zone names; the shoebox zones by default.</summary>
        public List<string> zoneIDs = new() { "Perim", "Core" };

        public static ZoneResSelectorSettings fromJSON(string json) => Serialization.Deserialize<ZoneResSelectorSettings>(json);

        public string toJSON() => Serialization.Serialize(this);
    }

    /// <summary>How EnergyPlus runs: Show opens its window; the others hide it, Display also passing its output on.</summary>
    public enum WindowBehaviorEnergyPlus { Show, Display, singlePane }
}

// Stand-in for ArchsimLib (outside energy-modelling library): the component library (materials, constructions, schedules, zone and window settings) and its default.
namespace ArchsimLib
{
    /// <summary>A library entry, found by its name (case-insensitive, as EnergyPlus names are).</summary>
    public abstract class LibraryItem
    {
        public string Name;
    }

    /// <summary>An opaque material (EnergyPlus Material): SI units, W/m-K, kg/m3, J/kg-K.</summary>
    public class Material : LibraryItem
    {
        public string Roughness = "MediumRough";
        public double Conductivity = 1;
        public double Density = 1000;
        public double SpecificHeat = 1000;
        public double ThermalAbsorptance = 0.9;
        public double SolarAbsorptance = 0.7;
        public double VisibleAbsorptance = 0.7;
    }

    public class MaterialLayer
    {
        public string Material;
        /// <summary>Metres.</summary>
        public double Thickness;
    }

    /// <summary>An opaque construction, layers from outside to inside.</summary>
    public class Construction : LibraryItem
    {
        public List<MaterialLayer> Layers = new();
    }

    /// <summary>A glazing written as an EnergyPlus simple glazing system.</summary>
    public class GlazingConstruction : LibraryItem
    {
        public double UFactor = 2.7;
        public double SHGC = 0.6;
        public double VisibleTransmittance = 0.7;
    }

    /// <summary>24 hourly values.</summary>
    public class ScheduleDay : LibraryItem
    {
        public double[] Values = new double[24];
    }

    /// <summary>Day schedule names, Monday to Sunday.</summary>
    public class ScheduleWeek : LibraryItem
    {
        public string[] Days = new string[7];
    }

    public class ScheduleYearPart
    {
        public int FromMonth = 1, FromDay = 1, ToMonth = 12, ToDay = 31;
        public string WeekSchedule;
    }

    /// <summary>The schedules zones name: week schedules over date ranges that cover the year.</summary>
    public class ScheduleYear : LibraryItem
    {
        public List<ScheduleYearPart> Parts = new();
    }

    public class Library
    {
        public List<Material> Materials = new();
        public List<Construction> Constructions = new();
        public List<GlazingConstruction> GlazingConstructions = new();
        public List<ScheduleDay> DaySchedules = new();
        public List<ScheduleWeek> WeekSchedules = new();
        public List<ScheduleYear> YearSchedules = new();
        public List<ZoneDefinition> ZoneDefinitions = new();
        public List<WindowSettings> WindowSettings = new();

        public static Library fromJSON(string json) => Serialization.Deserialize<Library>(json);

        public string toJSON() => Serialization.Serialize(this);

        /// <summary>Adds the other library's entries; one with a name already here replaces it.</summary>
        public void Import(Library other)
        {
            Merge(Materials, other.Materials);
            Merge(Constructions, other.Constructions);
            Merge(GlazingConstructions, other.GlazingConstructions);
            Merge(DaySchedules, other.DaySchedules);
            Merge(WeekSchedules, other.WeekSchedules);
            Merge(YearSchedules, other.YearSchedules);
            Merge(ZoneDefinitions, other.ZoneDefinitions);
            Merge(WindowSettings, other.WindowSettings);
        }

        static void Merge<T>(List<T> into, List<T> from) where T : LibraryItem
        {
            foreach (var c in from)
            {
                into.RemoveAll(x => Same(x.Name, c.Name));
                into.Add(c);
            }
        }

        internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        internal static T Find<T>(List<T> list, string name) where T : LibraryItem =>
            list.FirstOrDefault(x => Same(x.Name, name)) ?? throw new InvalidOperationException($"{typeof(T).Name} '{name}' is not in the library.");
    }

    public static class LibraryDefaults
    {
        public static Library loadDefualtLibrary() => resetLibrary();

        /// <summary>A new library holding the components the default zone and window settings name.</summary>
        public static Library resetLibrary()
        {
            MaterialLayer L(string m, double t) => new() { Material = m, Thickness = t };
            ScheduleDay Day(string n, params double[] v) => new() { Name = n, Values = v };
            var work = new double[] { 0, 0, 0, 0, 0, 0, 0.1, 0.3, 0.9, 1, 1, 1, 0.6, 1, 1, 1, 1, 0.7, 0.3, 0.1, 0, 0, 0, 0 };
            var lib = new Library();
            lib.Materials.AddRange(new[]
            {
                new Material { Name = "Concrete", Conductivity = 1.95, Density = 2240, SpecificHeat = 900 },
                new Material { Name = "Insulation", Conductivity = 0.035, Density = 30, SpecificHeat = 1400 },
                new Material { Name = "Gypsum", Conductivity = 0.25, Density = 900, SpecificHeat = 1000 },
                new Material { Name = "Brick", Conductivity = 0.8, Density = 1900, SpecificHeat = 800 }
            });
            lib.Constructions.AddRange(new[]
            {
                new Construction { Name = "Default Facade", Layers = { L("Brick", 0.1), L("Insulation", 0.1), L("Gypsum", 0.0125) } },
                new Construction { Name = "Default Roof", Layers = { L("Insulation", 0.15), L("Concrete", 0.2) } },
                new Construction { Name = "Default Slab", Layers = { L("Concrete", 0.2) } },
                new Construction { Name = "Default Ground", Layers = { L("Insulation", 0.08), L("Concrete", 0.2) } },
                new Construction { Name = "Default Partition", Layers = { L("Gypsum", 0.0125), L("Insulation", 0.05), L("Gypsum", 0.0125) } },
                new Construction { Name = "Default Mass", Layers = { L("Concrete", 0.1) } }
            });
            lib.GlazingConstructions.Add(new GlazingConstruction { Name = "Default Double Glazing", UFactor = 1.8, SHGC = 0.6, VisibleTransmittance = 0.7 });
            lib.DaySchedules.AddRange(new[] { Day("Office Workday", work), Day("Office Weekend", Enumerable.Repeat(0.05, 24).ToArray()), Day("Always On Day", Enumerable.Repeat(1.0, 24).ToArray()) });
            lib.WeekSchedules.Add(new ScheduleWeek { Name = "Office Week", Days = new[] { "Office Workday", "Office Workday", "Office Workday", "Office Workday", "Office Workday", "Office Weekend", "Office Weekend" } });
            lib.WeekSchedules.Add(new ScheduleWeek { Name = "Always On Week", Days = Enumerable.Repeat("Always On Day", 7).ToArray() });
            lib.YearSchedules.Add(new ScheduleYear { Name = "Office", Parts = { new ScheduleYearPart { WeekSchedule = "Office Week" } } });
            lib.YearSchedules.Add(new ScheduleYear { Name = "Always On", Parts = { new ScheduleYearPart { WeekSchedule = "Always On Week" } } });
            lib.ZoneDefinitions.Add(new ZoneDefinition { Name = "Default Office" });
            lib.WindowSettings.Add(new WindowSettings { Name = "Default Window" });
            return lib;
        }
    }
}

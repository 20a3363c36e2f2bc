// Stand-in for ArchsimLib (outside energy-modelling library): the thermal model and the EnergyPlus IDF it writes.
using System.Globalization;
using System.Text;
using ArchsimLib.Objects;
using Rhino.Geometry;

namespace ArchsimLib
{
    public class ThermalModel
    {
        public List<Zone> Zones;
        public List<ShadingObject> ShadingGeometry;
        public ThermalModelSettingsContainer settings;
        public string tag = "";
        public Library Library;
        public List<Mesh> DisplayZones { get; set; }

        public ThermalModel(List<Zone> zones, ShadingObject shading, ThermalModelSettingsContainer settings)
        {
            Zones = zones;
            ShadingGeometry = new List<ShadingObject> { shading };
            this.settings = settings;
        }

        /// <summary>
        /// An EnergyPlus 8.4 IDF of the zones (surfaces, windows, constructions and materials from lib, loads with their
        /// schedules, infiltration, ideal loads) run over the weather file's year; shading comes from ShadingObject.shadingToIDF.
        /// </summary>
        public string getIDFstring(Library lib)
        {
            var idf = new Idf();
            idf.Add("Version", "8.4");
            idf.Add("SimulationControl", "No", "No", "No", "No", "Yes");
            idf.Add("Building", string.IsNullOrEmpty(tag) ? "Building" : tag, 0, "City", 0.04, 0.4, "FullExterior", 25, 6);
            idf.Add("Timestep", 5);
            idf.Add("RunPeriod", "Year", 1, 1, 12, 31, "UseWeatherFile", "Yes", "Yes", "No", "Yes", "Yes");
            idf.Add("GlobalGeometryRules", "UpperLeftCorner", "Counterclockwise", "World");
            var ground = settings.GroundTemperature.Split(new[] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
            if (ground.Count == 1) ground = Enumerable.Repeat(ground[0], 12).ToList();
            if (ground.Count != 12) throw new FormatException("GroundTemperature needs one or twelve values: " + settings.GroundTemperature);
            idf.AddList("Site:GroundTemperature:BuildingSurface", ground.Cast<object>());
            idf.Add("ScheduleTypeLimits", "Any Number");
            idf.Add("Schedule:Constant", "AlwaysOn", "Any Number", 1);
            idf.Add("Schedule:Constant", "AlwaysOff", "Any Number", 0);

            // Schedules, constructions and materials: each written once, when a zone names it.
            var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            void WriteSchedule(string name)
            {
                var year = Library.Find(lib.YearSchedules, name);
                if (!written.Add("year " + year.Name)) return;
                foreach (var week in year.Parts.Select(p => Library.Find(lib.WeekSchedules, p.WeekSchedule)).Where(w => written.Add("week " + w.Name)))
                {
                    foreach (var day in week.Days.Select(d => Library.Find(lib.DaySchedules, d)).Where(d => written.Add("day " + d.Name)))
                        idf.AddList("Schedule:Day:Hourly", new object[] { day.Name, "Any Number" }.Concat(day.Values.Cast<object>()));
                    var wd = week.Days;
                    idf.Add("Schedule:Week:Daily", week.Name, wd[6], wd[0], wd[1], wd[2], wd[3], wd[4], wd[5], wd[6], wd[0], wd[0], wd[0], wd[0]);
                }
                idf.AddList("Schedule:Year", new object[] { year.Name, "Any Number" }.Concat(year.Parts.SelectMany(p => new object[] { p.WeekSchedule, p.FromMonth, p.FromDay, p.ToMonth, p.ToDay })));
            }
            void WriteConstruction(string name)
            {
                if (!written.Add("construction " + name)) return;
                var c = Library.Find(lib.Constructions, name);
                var layers = c.Layers.Select(l => (m: Library.Find(lib.Materials, l.Material), t: l.Thickness)).ToList();
                foreach (var (m, t) in layers.Where(l => written.Add("material " + MaterialName(l.m, l.t))))
                    idf.Add("Material", MaterialName(m, t), m.Roughness, t, m.Conductivity, m.Density, m.SpecificHeat, m.ThermalAbsorptance, m.SolarAbsorptance, m.VisibleAbsorptance);
                idf.AddList("Construction", new object[] { name }.Concat(layers.Select(l => MaterialName(l.m, l.t))));
            }
            void WriteGlazing(string name)
            {
                if (!written.Add("construction " + name)) return;
                var g = Library.Find(lib.GlazingConstructions, name);
                idf.Add("WindowMaterial:SimpleGlazingSystem", name + " Glass", g.UFactor, g.SHGC, g.VisibleTransmittance);
                idf.Add("Construction", name, name + " Glass");
            }

            foreach (var z in Zones)
            {
                var s = z.Settings;
                var zn = z.id;
                idf.Add("Zone", zn, 0, z.origin.X, z.origin.Y, z.origin.Z, 1, 1, "autocalculate", z.volume > 0 ? z.volume : (object)"autocalculate");
                foreach (var f in z.faces)
                {
                    var cons = f.Construction ?? DefaultConstruction(f, s.Materials);
                    WriteConstruction(cons);
                    idf.AddList("BuildingSurface:Detailed", new object[] { f.Id, Idf.SurfaceType(f.Ftype), cons, zn, f.OutsideBC, f.OutsideBoundaryConditionObject,
                        f.SunExposed ? "SunExposed" : "NoSun", f.WindExposed ? "WindExposed" : "NoWind", f.ViewFactor, f.Pts.Count }.Concat(Idf.Coords(f.Pts)));
                    foreach (var w in f.Windows)
                    {
                        WriteGlazing(w.Construction);
                        idf.AddList("FenestrationSurface:Detailed", new object[] { w.Id, "Window", w.Construction, f.Id, "", "autocalculate", "", "", 1, w.Pts.Count }.Concat(Idf.Coords(w.Pts)));
                    }
                }
                var m = s.Materials;
                if (m.InternalMassExposedPerFloorArea > 0)
                {
                    WriteConstruction(m.InternalMassConstruction);
                    idf.Add("InternalMass", zn + " Mass", m.InternalMassConstruction, zn, m.InternalMassExposedPerFloorArea * z.floorarea);
                }
                var l = s.Loads;
                if (l.PeopleDensity > 0)
                {
                    WriteSchedule(l.OccupancySchedule);
                    idf.Add("Schedule:Constant", zn + " Activity", "Any Number", 120);
                    idf.Add("People", zn + " People", zn, l.OccupancySchedule, "People/Area", "", l.PeopleDensity, "", 0.3, "autocalculate", zn + " Activity");
                }
                if (l.LightingPowerDensity > 0)
                {
                    WriteSchedule(l.LightsSchedule);
                    idf.Add("Lights", zn + " Lights", zn, l.LightsSchedule, "Watts/Area", "", l.LightingPowerDensity, "", 0, 0.42, 0.18, 1);
                }
                if (l.EquipmentPowerDensity > 0)
                {
                    WriteSchedule(l.EquipmentSchedule);
                    idf.Add("ElectricEquipment", zn + " Equipment", zn, l.EquipmentSchedule, "Watts/Area", "", l.EquipmentPowerDensity, "", 0, 0.2, 0);
                }
                if (l.DhwFlowRatePerFloorArea > 0)
                {
                    WriteSchedule(l.DhwSchedule);
                    idf.Add("Schedule:Constant", zn + " DHW Supply Temp", "Any Number", l.DhwSupplyTemperature);
                    idf.Add("Schedule:Constant", zn + " DHW Cold Temp", "Any Number", l.DhwInletTemperature);
                    idf.Add("WaterUse:Equipment", zn + " DHW", "DHW", l.DhwFlowRatePerFloorArea * z.floorarea / 3600, l.DhwSchedule, zn + " DHW Supply Temp", zn + " DHW Supply Temp", zn + " DHW Cold Temp");
                }
                var v = s.Ventilation;
                idf.Add("ZoneInfiltration:DesignFlowRate", zn + " Infiltration", zn, "AlwaysOn", "AirChanges/Hour", "", "", "", v.Infiltration, 1, 0, 0, 0);
                if (v.IsScheduledVentilationOn)
                {
                    WriteSchedule(v.ScheduledVentilationSchedule);
                    idf.Add("ZoneVentilation:DesignFlowRate", zn + " Ventilation", zn, v.ScheduledVentilationSchedule, "AirChanges/Hour", "", "", "", v.ScheduledVentilationAch, "Natural", 0, 1, 1, 0, 0, 0);
                }
                var c = s.Conditioning;
                idf.Add("HVACTemplate:Thermostat", zn + " Thermostat", "", c.HeatingSetpoint, "", c.CoolingSetpoint);
                idf.Add("HVACTemplate:Zone:IdealLoadsAirSystem", zn, zn + " Thermostat", "", 50, 13, 0.0156, 0.0077, "NoLimit", "", "", "NoLimit", "", "",
                    "AlwaysOn", "AlwaysOn", "ConstantSensibleHeatRatio", 0.7, 60, "None", 30, "Flow/Person", 0.00944, 0, 0);
            }
            foreach (var name in settings.OutputVariables)
                idf.Add("Output:Variable", "*", name, name == "Zone Operative Temperature" ? settings.OperativeTemperatureResolution ?? settings.OutputResolution : settings.OutputResolution);
            return idf.ToString();
        }

        static string MaterialName(Material m, double thickness) => $"{m.Name} {(thickness * 1000).ToString("0.##", CultureInfo.InvariantCulture)}mm";

        static string DefaultConstruction(Face f, ZoneConstruction m) => f.Ftype switch
        {
            FaceType.Roof => m.RoofConstruction,
            FaceType.Ceiling => m.SlabConstruction,
            FaceType.Floor => f.Bcond == BoundaryCondition.Ground ? m.GroundConstruction : m.SlabConstruction,
            FaceType.Base or FaceType.Ground => m.GroundConstruction,
            FaceType.InteriorWall => m.PartitionConstruction,
            _ => f.Bcond == BoundaryCondition.Outdoors ? m.FacadeConstruction : m.PartitionConstruction
        };
    }

    /// <summary>What the results of a model need once its geometry is gone: its settings and the zones' multipliers.</summary>
    public class ThermalModelSerializable
    {
        public ThermalModelSettingsContainer settings;
        public Dictionary<string, double> ZoneMultipliers = new();

        public ThermalModelSerializable() { }

        public ThermalModelSerializable(ThermalModel tm)
        {
            settings = tm.settings;
            foreach (var z in tm.Zones) ZoneMultipliers[z.id] = z.Settings?.ZoneMultiplier ?? 1;
        }
    }

    /// <summary>Plain IDF text: the object type, then one field a line, comma-separated, ';' closing the object.</summary>
    internal class Idf
    {
        readonly StringBuilder sb = new();

        public void Add(string type, params object[] fields) => AddList(type, fields);

        public void AddList(string type, IEnumerable<object> fields)
        {
            sb.Append(type);
            foreach (var f in fields) sb.Append(",\n    ").Append(f is double d ? d.ToString("G10", CultureInfo.InvariantCulture) : Convert.ToString(f, CultureInfo.InvariantCulture));
            sb.Append(";\n\n");
        }

        public static IEnumerable<object> Coords(IEnumerable<Point3d> pts) => pts.SelectMany(p => new object[] { p.X, p.Y, p.Z });

        public static string SurfaceType(FaceType t) => t switch
        {
            FaceType.Roof => "Roof",
            FaceType.Ceiling => "Ceiling",
            FaceType.Floor or FaceType.Base or FaceType.Ground => "Floor",
            _ => "Wall"
        };

        public override string ToString() => sb.ToString();
    }
}

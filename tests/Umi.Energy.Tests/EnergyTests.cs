/*
 * Tests the energy module in a fresh Rhino document with a temporary project directory per test.
 * Templates builds a one-template library through the legacy conversion, Open makes the project
 * current with it and an optional weather file, and Building adds a box brep on the umi Buildings
 * layer and registers it. Weather writes a synthetic hourly EPW file. The tests run the shoebox
 * simulation and check the weighting of its results into buildings, bundling and exporting IDF
 * models, the temperature export, uncomfortable-hour counts and library conversion. Parallel runs
 * are switched off for the assembly, because the active document, UmiContext.Current and the
 * weight and comfort holders are static.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Basilisk.Core;
using Newtonsoft.Json;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.Energy.BasiliskInterop;
using Umi.Energy.Extensions;
using Umi.Energy.RhinoCommands;
using Umi.Energy.ShoeboxWeights;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Progress;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Umi.Energy.Tests;

// EnergyPlugIn holds a WPF control and so cannot load under Mono: nothing here goes through it (nor through the panel,
// Falsecoloring and the commands that reach it).
public class EnergyTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own uniquely named temporary directory, which Dispose deletes
    /// with all its contents.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "umi-en-" + Guid.NewGuid().ToString("N"))).FullName;
    readonly RhinoDoc doc;
    /// <summary>
    /// The working directory is captured here and restored in Dispose, so that a change made during
    /// a test does not leak into the next one.
    /// </summary>
    readonly string cwd = Environment.CurrentDirectory;

    public EnergyTests()
    {
        // Opening a new document gives each test an empty RhinoDoc as ActiveDoc.
        RhinoApp.RunScript("_New", false);
        doc = RhinoDoc.ActiveDoc;
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = cwd;
        // The current context is cleared so that no later test sees this project.
        UmiContext.Current = null;
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// A progress reporter that ignores every call, for the simulator's progress argument.
    /// </summary>
    class Reporter : IProgressReporter
    {
        public IProgress<int> IProgress { get; } = new Progress<int>();
        public IProgress<string> Status { get; } = new Progress<string>();
        public bool IsProgressIndeterminate { get; set; }
        public void Advance(int ticks) { }
        public void Reset() { }
        public void SetMaxTicks(int maxTicks) { }
    }

    static Library Templates()
    {
        var concrete = new OpaqueMaterial { Name = "Concrete", Conductivity = 1.95, Density = 2240, SpecificHeat = 900, Roughness = "Rough", ThermalEmittance = 0.9, SolarAbsorptance = 0.7, VisibleAbsorptance = 0.7 };
        var glass = new GlazingMaterial { Name = "Clear 6mm", Conductivity = 1, SolarTransmittance = 0.775, SolarReflectanceFront = 0.071, VisibleTransmittance = 0.881, IREmissivityFront = 0.84, IREmissivityBack = 0.84 };
        var wall = new OpaqueConstruction { Name = "Wall", Layers = { new() { Material = concrete, Thickness = 0.2 } } };
        var window = new WindowConstruction { Name = "Double", Layers = { new() { Material = glass, Thickness = 0.006 }, new() { Material = new GasMaterial { Name = "Air", GasType = "Air" }, Thickness = 0.012 }, new() { Material = glass, Thickness = 0.006 } } };
        // Sets the value 1 for hours 8 to 17 and 0 for the rest: 10 occupied hours a day.
        var work = new DaySchedule { Name = "Work", Values = Enumerable.Range(0, 24).Select(h => h >= 8 && h < 18 ? 1.0 : 0).ToArray() };
        // A single part covers January 1st to December 31st, with every day of the week using the
        // work day.
        var office = new YearSchedule { Name = "Office", Parts = { new() { FromMonth = 1, FromDay = 1, ToMonth = 12, ToDay = 31, Schedule = new() { Name = "Week", Days = Enumerable.Repeat(work, 7).ToArray() } } } };
        var zone = new ZoneDefinition
        {
            Name = "Office zone",
            Constructions = new() { Name = "Walls", Facade = wall, Ground = wall, Partition = wall, Roof = wall, Slab = wall },
            Conditioning = new() { Name = "Conditioning", HeatingSetpoint = 20, CoolingSetpoint = 26 },
            DomesticHotWater = new() { Name = "DHW", IsOn = true, CoefficientOfPerformance = 0.9, FlowRatePerFloorArea = 0.0001, WaterSupplyTemperature = 55, WaterTemperatureInlet = 10, WaterSchedule = office },
            Loads = new() { Name = "Loads", IsPeopleOn = true, PeopleDensity = 0.05, OccupancySchedule = office, IsLightingOn = true, LightingPowerDensity = 8, LightsAvailabilitySchedule = office, IsEquipmentOn = true, EquipmentPowerDensity = 10, EquipmentAvailabilitySchedule = office },
            Ventilation = new() { Name = "Ventilation", Infiltration = 0.3 }
        };
        // The same zone serves as both core and perimeter, and the legacy library is converted
        // into the current Library type.
        return Basilisk.Legacy.Conversion.Convert(new Basilisk.Legacy.Library { Templates = { new() { Name = "Office", Core = zone, Perimeter = zone, Windows = new() { Name = "Windows", Construction = window } } } });
    }

    /// <summary>
    /// Also sets UmiContext.Current, which commands and static helpers read.
    /// </summary>
    UmiContext Open(ProjectSettings settings = null, string epw = null) => UmiContext.Current = TestProject.Open(dir, settings: settings, library: Templates(), epw: epw);

    UmiBuilding Building(UmiContext context, double x0, double x1, double height)
    {
        // FindByFullPath returns the -1 passed in when the layer is missing, in which case umi and
        // its Buildings child are created.
        var layer = doc.Layers.FindByFullPath(UmiLayers.LayerPaths.Buildings, -1);
        if (layer < 0) layer = doc.CreateLayer("Buildings", doc.CreateLayer("umi", null, Color.Black), Color.Black).Index;
        // The box runs from x0 to x1 in x, 0 to 12 in y, and 0 to height in z.
        var obj = doc.Objects.FindId(doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x0, 0, 0), new Point3d(x1, 12, height))), new ObjectAttributes { LayerIndex = layer }));
        var b = new UmiBuilding(obj, "UMI Shoeboxer (default)", context.TemplateLibrary.BuildingTemplates[0], 4, 0.4, 0.4, 0, 0.4, 0.4);
        context.AddBuildings(b);
        context.BuildingSettings.GetOrCreate(b.Id).Fdist = 2;
        return b;
    }

    // Boston-like hourly weather, January 1st a Sunday: a yearly and a daily temperature swing, sun by day.
    string Weather()
    {
        // The LOCATION header gives latitude 42.37, longitude -71.02, time zone -5 and elevation
        // 6.
        var lines = new List<string> { "LOCATION,Boston,MA,USA,TMY3,725090,42.37,-71.02,-5.0,6.0" };
        // Header records with zero entries, and one data period running from January 1st to
        // December 31st.
        lines.AddRange(new[] { "DESIGN CONDITIONS,0", "TYPICAL/EXTREME PERIODS,0", "GROUND TEMPERATURES,0", "HOLIDAYS/DAYLIGHT SAVINGS,No,0,0,0", "COMMENTS 1,", "COMMENTS 2,", "DATA PERIODS,1,1,Data,Sunday, 1/ 1,12/31" });
        var day = new DateTime(2001, 1, 1);
        // 2001 is not a leap year, so 8760 hours cover exactly 365 days.
        for (var i = 0; i < 8760; i++, day = day.AddHours(1))
        {
            // The daily factor is zero from hour 18 to hour 6 and peaks at 1 at noon. The seasonal
            // factor 0.6 + 0.4·sin ranges from 0.2 to 1; on day 80 it is 0.6, so noon that day
            // gives 0.6.
            var sun = Math.Max(0, Math.Sin(Math.PI * (day.Hour - 6) / 12)) * (0.6 + 0.4 * Math.Sin(Math.PI * (day.DayOfYear - 80) / 365));
            // The yearly term bottoms out at -3 °C on day 20 and peaks at 23 °C half a year later,
            // and the daily term adds up to ±5 °C, highest at hour 15.
            var t = 10 - 13 * Math.Cos(2 * Math.PI * (day.DayOfYear - 20) / 365) + 5 * Math.Sin(Math.PI * (day.Hour - 9) / 12);
            // The 22 EPW fields, in order: year, month, day, hour (1 to 24), minute, source flags,
            // dry bulb, dew point, relative humidity, pressure, two extraterrestrial radiations,
            // horizontal infrared, global, direct normal and diffuse horizontal radiation, four
            // illuminance fields, wind direction and wind speed. The invariant culture keeps '.'
            // as the decimal separator on any machine.
            lines.Add(string.Join(",", new object[] { 2001, day.Month, day.Day, day.Hour + 1, 60, "?", t, t - 5, 60, 101000, 0, 0, 300, 800 * sun, 600 * sun, 150 * sun, 0, 0, 0, 0, 180, 3 }
                .Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
        }
        var path = Path.Combine(dir, "boston.epw");
        File.WriteAllLines(path, lines);
        return path;
    }

    [Fact]
    public void Simulate_runs_the_shoeboxes_and_weighs_their_results_into_each_buildings_energy_and_comfort()
    {
        // Every timestep is above the threshold, so overheating counts every occupied hour.
        var context = Open(new ProjectSettings { GenerateHourlyEnergyResults = true, ThermalComfortEnabled = true, ThermalComfortTemperatureThreshold = -100 }, Weather());
        var a = Building(context, 0, 20, 8);
        var b = Building(context, 40, 55, 12);
        StandInTools.Install(Path.Combine(dir, "host"));

        // No context or shading breps are passed, so only the two buildings matter.
        var results = new ShoeboxerSimulator().Simulate(context, new Brep[0], new Brep[0], ParallelismSettings.Current, new Reporter(), CancellationToken.None);

        // OrderBy(id == b.Id) puts false before true, so a comes first whatever order the results
        // are in.
        Assert.Equal(new[] { a.Id, b.Id }, results.Select(r => r.ObjectId).OrderBy(id => id == b.Id));
        Assert.All(results, r => Assert.Equal(8760, r.HeatingKwh.Length));
        // Footprints of 20×12 = 240 and 15×12 = 180 m²; 8 m and 12 m of height give 2 and 3
        // floors.
        Assert.Equal((240 * 2, 180 * 3d), (results.Single(r => r.ObjectId == a.Id).TotalArea, results.Single(r => r.ObjectId == b.Id).TotalArea));
        Assert.All(results, r => Assert.True(r.HeatingKwh.Sum() > 0 && r.LightingKwh.Sum() > 0 && r.DomesticHotWaterKwh.Sum() > 0));
        // Lights run at 8 W/m2 from 8 to 18: 80 Wh per m2 a day, whichever shoebox stands for the floor.
        Assert.All(results, r => Assert.InRange(r.LightingKwh.Sum() / (0.08 * 365 * r.TotalArea), 0.999, 1.001));
        var saved = context.ShoeboxWeights().ToList();
        // The weights stored in the context must match the master's current weights, compared as
        // JSON.
        Assert.Equal(JsonConvert.SerializeObject(ShoeboxWeightMaster.CurrentWeights), JsonConvert.SerializeObject(saved));
        Assert.All(saved, w => Assert.True(File.Exists(w.IdfPath)));
        // The comfort regions' area weights add up to the buildings' total floor area, to 6
        // decimal places.
        Assert.Equal(results.Sum(r => r.TotalArea), ThermalComfort.CurrentRegions.Sum(r => r.AreaWeight), 6);
        // Each region carries five temperature values per hour of the year.
        Assert.All(ThermalComfort.CurrentRegions, r => Assert.Equal(8760 * 5, r.Temperature.Length));
        // Occupied from 8 to 18 every day of the year.
        Assert.Equal(new[] { 3650d, 3650d }, Falsecoloring.GetOverheatingResults(context, new[] { a, b }).Select(r => Math.Round(r.Value, 6)));
        // ComfortRegions(context) yields as many regions as are currently held.
        Assert.Equal(ThermalComfort.CurrentRegions.Count, ThermalComfort.ComfortRegions(context).Count());
    }

    [Fact]
    public void Toggling_bundled_models_copies_each_shoebox_into_the_project_and_the_weights_export_names_it()
    {
        var context = Open();
        var idf = Path.Combine(dir, "SAMPLE0.idf");
        File.WriteAllText(idf, "Version,8.4;");
        // The IDF exists on disk so that the toggle has a file to copy into the bundle.
        ShoeboxWeightMaster.SetShoeboxWeights(new[] { new ShoeboxWeight { BuildingId = Guid.NewGuid(), GroupId = "Group0", Shoebox = "SAMPLE0", AreaWeight = 12, IdfPath = idf, ShoeboxPath = idf } });
        // The command objects are created here, before RunScript calls them by name.
        new UmiToggleSaveIdfModelsInBundle();
        new UmiExportShoeboxWeights();
        var export = Path.Combine(dir, "weights.json");

        RhinoApp.RunScript("UmiToggleSaveIdfModelsInBundle", false);
        RhinoApp.RunScript($"UmiExportShoeboxWeights \"{export}\"", false);

        // The bundled copy is named shoebox-<group>-<shoebox>.idf among the project's auxiliary
        // files.
        var bundled = context.AuxiliaryFiles.GetFullPath("shoebox-Group0-SAMPLE0.idf");
        Assert.True(context.ProjectSettings.SaveIdfModelsInUmiBundle);
        Assert.Equal("Version,8.4;", File.ReadAllText(bundled));
        Assert.Equal(bundled, JsonConvert.DeserializeObject<ShoeboxWeight[]>(File.ReadAllText(export)).Single().ShoeboxPath);

        // Toggling a second time deletes the bundled copy, and the weight points back at the
        // original IDF.
        RhinoApp.RunScript("UmiToggleSaveIdfModelsInBundle", false);

        Assert.False(File.Exists(bundled));
        Assert.Equal(idf, context.ShoeboxWeights().Single().ShoeboxPath);
    }

    [Fact]
    public void Shoebox_temperatures_export_one_row_per_region_with_its_series()
    {
        Open();
        var id = Guid.NewGuid();
        ThermalComfort.SetComfortRegions(new[] { new ThermalComfortRegion { ParentBuildingId = id, AreaWeight = 30, Temperature = new[] { 21.5, 27 } } }, false);
        new UmiExportShoeboxTemperatures();
        var path = Path.Combine(dir, "t.csv");

        RhinoApp.RunScript($"UmiExportShoeboxTemperatures \"{path}\"", false);

        // The output has a header row, then one row per region: the id, the area weight, then each
        // temperature in its own column.
        Assert.Equal(new[] { "Building id,Area weight,Temperatures", $"{id},30,21.5,27" }, File.ReadAllLines(path));
    }

    [Fact]
    public void Uncomfortable_hours_count_occupied_timesteps_in_which_enough_of_the_floor_is_too_warm()
    {
        var context = Open();
        var b = Building(context, 0, 10, 4);
        // Hours 0 and 8-10 of Jan 1st: the small region is warm at 0 (unoccupied), 8 and 9, the large one at 9 and 10.
        var hot = new double[24];
        hot[0] = hot[8] = hot[9] = 30;
        var large = new double[24];
        large[9] = large[10] = 30;
        ThermalComfort.SetComfortRegions(new[]
        {
            new ThermalComfortRegion { ParentBuildingId = b.Id, AreaWeight = 20, Temperature = hot },
            new ThermalComfortRegion { ParentBuildingId = b.Id, AreaWeight = 60, Temperature = large }
        }, false);

        // Hour 0 is outside the 8-to-18 occupancy and is ignored. At hour 8 the hot region covers
        // 20 of 80 m² (0.25), at 9 all 80, and at 10 the large one covers 60 (0.75), so at a 0.2
        // fraction 3 hours count.
        Assert.Equal(3, ThermalComfort.UncomfortableHours(new[] { b }, 1, 0.2, 26, DayOfWeek.Sunday).Single().Value);
        // At a 0.5 fraction hour 8 (0.25) drops out, leaving hours 9 and 10.
        Assert.Equal(2, ThermalComfort.UncomfortableHours(new[] { b }, 1, 0.5, 26, DayOfWeek.Sunday).Single().Value);
    }

    [Fact]
    public void Conversion_names_the_zones_parts_and_makes_a_simple_glazing_of_the_window_layers()
    {
        var library = Templates();
        // With equipment switched off, the converted zone must report an equipment power density
        // of 0.
        library.Zones[0].Loads.IsEquipmentOn = false;

        var converted = library.Convert();
        var zone = converted.ZoneDefinitions.Single();
        var glazing = converted.GlazingConstructions.Single();

        Assert.Equal(("Wall", "Office", 0d, 8d, 0.0001), (zone.Materials.FacadeConstruction, zone.Loads.OccupancySchedule, zone.Loads.EquipmentPowerDensity, zone.Loads.LightingPowerDensity, zone.Loads.DhwFlowRatePerFloorArea));
        Assert.Equal(("Double", "Double"), (converted.WindowSettings.Single().Construction, glazing.Name));
        // The U-factor is checked to one decimal place.
        Assert.Equal(2.8, glazing.UFactor, 1);
        Assert.InRange(glazing.SHGC, 0.68, 0.75);
        // Visible transmittance is the product of the two panes: 0.881 × 0.881.
        Assert.Equal(0.881 * 0.881, glazing.VisibleTransmittance, 6);
        // All seven days of the week schedule refer to the Work day schedule.
        Assert.Equal(new[] { "Work" }, converted.WeekSchedules.Single().Days.Distinct());
        converted.VerifyZoneConstructions();
        // Once the materials are cleared, verification must throw and name the missing concrete
        // material.
        converted.Materials.Clear();
        Assert.Contains("material 'Concrete'", Assert.Throws<InvalidOperationException>(() => converted.VerifyZoneConstructions()).Message);
    }
}

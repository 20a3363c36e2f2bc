/*
 * Tests for the farm-simulation side run through its Rhino commands and the farm simulator on a
 * fresh Rhino document. Each test gets its own temp folder, a two-template library and a generated
 * year of weather, with boxes added as buildings. The commands run as scripts, and the tests read
 * back results from the singletons ResultsCache, VegetableManager and FarmSimulator or from files
 * written into the folder. Those singletons, UmiContext.Current and the process's PATH and working
 * directory are shared, which is why the assembly attribute turns off parallel test runs.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Basilisk.Core;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.Bia.EnergyPlus;
using Umi.Bia.Extensions;
using Umi.Bia.Results;
using Umi.Bia.Rhino.RhinoCommands;
using Umi.Core;
using Umi.Energy.BasiliskInterop;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Umi.Bia.Tests;

// The plug-in and its panel hold WPF types, so under Mono they cannot load: the jobs are run through the commands and
// the farm model they call. EnergyPlus is the stand-in stubs/install-tools lays out.
public class BiaTests : IDisposable
{
    const string Farm = "HARVEST Closed Farm Simulator (no windows)", Greenhouse = "HARVEST Greenhouse Simulator";
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own empty folder under the
    /// temp path.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "umi-bia-" + Guid.NewGuid().ToString("N"))).FullName;
    /// <summary>
    /// Captured before any test runs so that Dispose can put them back.
    /// </summary>
    readonly string cwd = Environment.CurrentDirectory, path = Environment.GetEnvironmentVariable("PATH");
    readonly RhinoDoc doc;
    readonly Library library;

    public BiaTests()
    {
        // Each test starts on a new, empty document, so boxes added by an earlier test don't show
        // up as buildings or shading.
        RhinoApp.RunScript("_New", false);
        doc = RhinoDoc.ActiveDoc;
        // The import test replaces the current foodprint, so every test resets it to the default
        // first.
        VegetableManager.Instance.Foodprint = Foodprint.Default;
        // Both templates are built by one helper. Tests pick one by name: the crop template or
        // "Office", whose name gives no crop.
        library = Basilisk.Legacy.Conversion.Convert(new Basilisk.Legacy.Library { Templates = { Template("CEA_A_LightGreenCrops"), Template("Office") } });
    }

    public void Dispose()
    {
        UmiContext.Current = null;
        Environment.CurrentDirectory = cwd;
        Environment.SetEnvironmentVariable("PATH", path);
        Directory.Delete(dir, true);
    }

    // Grow lights of 30 W/m2 aiming at 3000 lux, 16 hours a day.
    static BuildingTemplate Template(string name)
    {
        var concrete = new OpaqueMaterial { Name = "Concrete", Conductivity = 1.9, Density = 2300, SpecificHeat = 900, ThermalEmittance = 0.9, SolarAbsorptance = 0.7, VisibleAbsorptance = 0.7 };
        var wall = new OpaqueConstruction { Name = "Wall", Layers = { new() { Material = concrete, Thickness = 0.2 } } };
        // The first 16 hours are 1 and the last 8 are 0, so the lights and loads run 16 hours of
        // every day.
        var day = new DaySchedule { Name = "Grow day", Values = Enumerable.Range(0, 24).Select(h => h < 16 ? 1.0 : 0).ToArray() };
        // A single part runs from 1/1 to 12/31 with the same day on all seven weekdays, so the
        // year has no exceptions.
        var year = new YearSchedule { Name = "Grow", Parts = { new() { FromMonth = 1, FromDay = 1, ToMonth = 12, ToDay = 31, Schedule = new() { Name = "Grow week", Days = Enumerable.Repeat(day, 7).ToArray() } } } };
        var zone = new ZoneDefinition
        {
            Name = "Farm",
            Conditioning = new() { Name = "Farm", HeatingSetpoint = 18, CoolingSetpoint = 24, CoolingCoeffOfPerf = 3, HeatingCoeffOfPerf = 1 },
            Constructions = new() { Name = "Farm", Facade = wall, Ground = wall, Partition = wall, Roof = wall, Slab = wall },
            DomesticHotWater = new() { Name = "Farm", IsOn = true, FlowRatePerFloorArea = 0.001, WaterSupplyTemperature = 50, WaterTemperatureInlet = 10, WaterSchedule = year },
            Loads = new() { Name = "Farm", IsPeopleOn = true, PeopleDensity = 0.02, OccupancySchedule = year, IsLightingOn = true, LightingPowerDensity = 30, IlluminanceTarget = 3000, LightsAvailabilitySchedule = year },
            Ventilation = new() { Name = "Farm", Infiltration = 0.2 }
        };
        var glass = new GlazingMaterial { Name = "Glass", Conductivity = 1, SolarTransmittance = 0.8, VisibleTransmittance = 0.85 };
        var window = new WindowSettings { Name = "Glazing", Construction = new() { Name = "Glazing", Layers = { new() { Material = glass, Thickness = 0.006 } } } };
        // Core and perimeter share one zone definition, so splitting the floor into zones doesn't
        // change the loads.
        return new BuildingTemplate { Name = name, Core = zone, Perimeter = zone, Windows = window };
    }

    // A 10 x 10 box 8 high: two floors of 4 m, 200 m2.
    UmiBuilding Building(string name, double x, string template, string simulator, double wwr = 0)
    {
        // The box is added to the document under the given name, and UmiBuilding wraps the
        // resulting object.
        var id = doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x, 0, 0), new Point3d(x + 10, 10, 8))), new ObjectAttributes { Name = name });
        // With the default wwr of 0, the four window-ratio arguments give the closed farm no
        // openings, which the IDF test checks.
        return new UmiBuilding(doc.Objects.FindId(id), simulator, library.BuildingTemplates.First(t => t.Name == template), 4, wwr, wwr, 0, wwr, wwr);
    }

    // As ContextResolver builds a context, with a year of 10 C weather.
    UmiContext Open(params IUmiBuilding[] buildings)
    {
        var epw = Path.Combine(dir, "site.epw");
        // The year has 365 days, which gives exactly 8760 rows with hours numbered 1 to 24. Each
        // row puts 10 in the temperature field and zeros in the 28 fields after it.
        var hours = Enumerable.Range(0, 365).Select(d => new DateTime(1986, 1, 1).AddDays(d))
            .SelectMany(d => Enumerable.Range(1, 24).Select(h => $"1986,{d.Month},{d.Day},{h},60,?,10," + string.Join(",", Enumerable.Repeat("0", 28))));
        File.WriteAllLines(epw, new[] { "LOCATION,Boston,MA,USA,TMY3,725090,42.37,-71.02,-5.0,6.0" }.Concat(Enumerable.Repeat("COMMENTS 1,", 6)).Append("DATA PERIODS,1,1,Data,Wednesday, 1/ 1,12/31").Concat(hours));
        // The context is opened on the test folder, with the test library and the generated
        // weather file.
        return TestProject.Open(dir, buildings, library: library, epw: epw);
    }

    /// <summary>
    /// One value for each of the 8760 hours of a year.
    /// </summary>
    static double[] Hours(double kwh) => Enumerable.Repeat(kwh, 8760).ToArray();

    /// <summary>
    /// Crop, marketable mass, grown mass and temperature change between tests; every other argument
    /// is fixed. The CarbonWater and PAR checks use grown = 3000, 60 and temperature 20.
    /// </summary>
    static CreatedFarmSimulationResults Result(Guid id, string crop, double marketable, double grown, double temperature) =>
        new(id, "farm", crop, 100, 2, Hours(1), Hours(0.5), Hours(0.25), Hours(2), 60, 50, grown, Hours(3), Enumerable.Repeat(temperature, 8760).ToArray(), 24, 18, 20, marketable, new double[24]);

    [Fact]
    public void UmiSimulateFarms_runs_EnergyPlus_for_the_visible_farms_and_stores_their_results()
    {
        // Lays out the EnergyPlus tools the farm simulator runs, inside this test's folder.
        StandInTools.Install(dir);
        // Named as UmiMultiname names buildings: the farm's run folder and IDF take its name, space and all.
        var farm = Building("Farm A 1", 0, "CEA_A_LightGreenCrops", Farm);
        // The office uses the "Area" simulator, so only the farm should end up being simulated.
        UmiContext.Current = Open(farm, Building("B", 20, "Office", "Area"));
        // The command object is created here, since the plug-in that would normally provide it is
        // not loaded.
        new UmiSimulateFarms();

        RhinoApp.RunScript("UmiSimulateFarms", false);
        // RunScript returns while the simulation goes on in the background. SpinUntil returns
        // false after five minutes, so a run that hangs fails the test instead of blocking it.
        Assert.True(SpinWait.SpinUntil(() => !FarmSimulator.Instance.IsSimulationRunning, TimeSpan.FromMinutes(5)));

        var stored = Assert.Single(ResultsCache.Instance.All);
        // The stored crop name is the template name without its "CEA_A_" prefix.
        Assert.Equal((farm.Id, "LightGreenCrops"), (stored.ObjectId, stored.CropName));
        // Daily light integral: 3000 lux / 11.27 umol/m2s over 16 h, times the crop's light use efficiency, a year long.
        Assert.Equal(0.0119 * 3000 / 11.27 * 16 * 3600 / 1e6 * 365, stored.GrossYield, 9);
        // Six trays of 0.6 m in each 4 m floor.
        Assert.Equal(200 * 6 * 0.42, stored.GrowingArea, 9);
        // The floor that the trays leave free.
        Assert.Equal(200 * (1 - 0.42), stored.WorkingAreaM2, 9);
        var crop = ResultsCache.Instance.ByCrop(VegetableManager.Instance, 100, 0.5, 0.2).Single(c => c.Vegetable.Name == "LightGreenCrops");
        // 30 W/m² × 200 m² × 16 h × 365 days / 1000 = 35,040 kWh.
        Assert.Equal(30 * 200 * 16 * 365 / 1000.0, crop.EnergyLightingKWh, 3);
        // Roughly 66.6 kg/m² × 504 m² × 0.67 × 0.95, about 21,360 kg.
        Assert.Equal(stored.GrossYield * stored.GrowingArea * 0.67 * 0.95, crop.ProductionKg, 6);
        Assert.True(crop.EnergyEquipmentKWh > 0);
    }

    [Fact]
    public void Greenhouses_grow_on_one_layer_and_a_building_whose_template_names_no_crop_fails_the_run()
    {
        StandInTools.Install(dir);
        // The simulator is called directly, with no ambient breps and no cancellation. .Result
        // blocks until the task ends.
        var result = Assert.Single(new FarmSimulator(Greenhouse).Simulate(Open(Building("G", 0, "CEA_A_LightGreenCrops", Greenhouse, 0.5)), new Brep[0], default).Result);
        // Wait wraps the task's failure in an AggregateException; Flatten unpacks nested ones so
        // Single can reach the one message.
        var e = Assert.Throws<AggregateException>(() => FarmSimulator.Instance.Simulate(Open(Building("B", 20, "Office", Farm)), new Brep[0], default).Wait());

        Assert.True(result.IsGreenHouse);
        // 84 m², against the closed farm's 504: the greenhouse has no six-tray multiplier.
        Assert.Equal(200 * 0.42, result.GrowingArea, 9);
        Assert.Equal("Building was not constructed by Harvest: Farm Definition", e.Flatten().InnerExceptions.Single().Message);
    }

    [Fact]
    public void A_foodprint_exported_and_imported_is_stored_in_the_project_and_made_current()
    {
        // A context with no buildings is enough for both foodprint commands.
        var context = UmiContext.Current = Open();
        // Both commands are created before running them by name.
        new UmiExportFoodprint();
        new UmiImportFoodprint();
        var file = Path.Combine(dir, "crops.fpr");

        // The path is quoted so that the script passes it as one argument.
        RhinoApp.RunScript($"UmiExportFoodprint \"{file}\"", false);
        // Blanked first, so that only the import can bring the default back.
        VegetableManager.Instance.Foodprint = new Foodprint("None", new Vegetable[0]);
        RhinoApp.RunScript($"UmiImportFoodprint \"{file}\"", false);

        Assert.Equal(Foodprint.Default.ToJson(), VegetableManager.Instance.Foodprint.ToJson());
        // The import also saved the foodprint into the project, since loading from the context
        // returns the same JSON.
        Assert.Equal(Foodprint.Default.ToJson(), Foodprint.LoadFrom(context).ToJson());
        // The first vegetable's colour survives the round trip as red.
        Assert.Equal(Foodprint.KnownColors.Red.ToArgb(), context.LoadFoodprint().Vegetables[0].Color.ToArgb());
    }

    [Fact]
    public void A_farm_idf_has_a_zone_a_floor_the_other_buildings_as_shading_and_windows_only_in_greenhouses()
    {
        var farm = Building("A.1", 0, "CEA_A_LightGreenCrops", Farm);
        var glass = Building("A.2", 20, "CEA_A_LightGreenCrops", Greenhouse, 0.5);
        var context = Open(farm, glass);
        // The IDF is written from a converted copy of the context's template library.
        var lib = Conversion.Convert(context.TemplateLibrary);
        // Writes each building's model next to the test, with the document's shading breps and
        // context as its scene, and returns the IDF text.
        string Idf(IUmiBuilding b) => File.ReadAllText(b.ThermalModel(lib, context.Scene(doc.ShadingBreps(), b)).WriteIdf(Path.Combine(dir, b.Identifier() + ".idf")));

        var closed = Idf(farm);
        var open = Idf(glass);

        // Two Zone objects, one for each 4 m floor of the 8 m box.
        Assert.Equal(2, Regex.Matches(closed, @"^Zone,", RegexOptions.Multiline).Count);
        // The greenhouse box 20 m away appears as shading in the farm's model.
        Assert.Contains("Shading:Building:Detailed", closed);
        Assert.DoesNotContain("FenestrationSurface:Detailed", closed);
        // Four walls on each of two floors; the roof has no skylight.
        Assert.Equal(8, Regex.Matches(open, "FenestrationSurface:Detailed").Count);
    }

    [Fact]
    public void Crop_results_count_water_carbon_and_evapotranspiration_and_groups_cap_each_crop_at_its_demand()
    {
        var crops = FoodprintAdvanced.Default.Vegetables;
        var cucumber = new CropResults(crops.Single(v => v.Name == "Cucumber"), 0, 10, 0.4, 0.1, new IFarmSimulationResults[] { Result(Guid.NewGuid(), "Cucumber", 1000, 3000, 20) });
        // Pepper has no simulation results, so its figures come from demand alone.
        var pepper = new CropResults(crops.Single(v => v.Name == "Pepper"), 0, 10, 0.4, 0.1, new IFarmSimulationResults[0]);
        var group = new CropGroupResults(new[] { cucumber, pepper });

        // 3000 / 0.1301 × 0.00023 / 1000 is about 0.0053.
        Assert.Equal(3000 / 0.1301 * 0.00023 / 1000, cucumber.CarbonWater, 12);
        // The produced mass's baseline is the site's, for that mass instead of the consumers' supply.
        Assert.Equal(cucumber.CarbonBaseline * cucumber.ProductionKg / (cucumber.Vegetable.PerCapitaSupply * 10), cucumber.CarbonBaselineProduction, 9);
        // FAO-56: the slope of the saturation vapour pressure curve at 20 C is 0.145 kPa/C.
        Assert.Equal(0.1447, cucumber.DeltaSaturationVaporPressureGradient, 4);
        // 60 / (0.0136 × 365) is about 12.09.
        Assert.Equal(60 / (0.0136 * 365), cucumber.PhotosyntheticallyActiveRadiation, 9);
        Assert.True(cucumber.EvapotranspirationCubicMeterYear > 0);
        Assert.Equal(0, pepper.EvapotranspirationCubicMeterYear);
        // Only 3.5 × 10 × 0.67 = 23.45 kg counts, even though the cucumber farm's mass is larger.
        Assert.Equal(3.5 * 10 * 0.67, group.ConsumedProductionKg, 9);
        // 23.45 over (3.5 + 5) × 10 × 0.67 reduces to 3.5 / 8.5, about 41.2 %.
        Assert.Equal(3.5 * 10 * 0.67 / ((3.5 + 5) * 10 * 0.67) * 100, group.DemandMetPercentage, 9);
        // Adding crops[0] next to cucumber makes the constructor throw.
        Assert.Throws<ArgumentException>(() => new CropGroupResults(new[] { cucumber, new CropResults(crops[0], 0, 10, 0.4, 0.1, new IFarmSimulationResults[0]) }));
    }

    [Fact]
    public void The_cache_keeps_results_of_buildings_whose_template_names_a_crop_under_that_crop()
    {
        var farm = Building("A", 0, "CEA_A_LightGreenCrops", Farm);
        var office = Building("B", 20, "Office", Farm);
        var context = Open(farm, office);
        // Both results carry the crop name "x". The cache should drop the office's and rename the
        // farm's.
        context.StoreObjects(new IUmiObject[] { Result(farm.Id, "x", 10, 20, 20), Result(office.Id, "x", 10, 20, 20) });

        // The cache is rebuilt from the objects stored in the context.
        ResultsCache.Instance.RebuildFrom(context);

        var cached = Assert.Single(ResultsCache.Instance.All);
        // The crop name comes from the template, not from the stored "x", and the hourly
        // temperatures keep all 8760 values.
        Assert.Equal((farm.Id, "LightGreenCrops", 10.0, 8760), (cached.ObjectId, cached.CropName, cached.MarketableMass, cached.Temperature.Count));
        // The group count comes from the default foodprint. It doesn't depend on how many results
        // are cached.
        Assert.Equal(4, ResultsCache.Instance.ByCropGroup(VegetableManager.Instance, 10, 0.4, 0.1).Count());
    }

    [Fact]
    public void The_eso_reader_keeps_report_variables_by_name_and_refuses_a_file_without_its_dictionary_end()
    {
        var eso = Path.Combine(dir, "run.eso");
        // A minimal ESO: the dictionary lists ids 2 and 7, then the end marker, then a day line
        // and two hourly values for id 7.
        File.WriteAllText(eso, "Program Version\n2,8,Day of Simulation[]\n7,1,Z1,Zone Lights Electric Energy [J] !Hourly\nEnd of Data Dictionary\n2,1,1\n7,7.2E+06\n7,3.6E+06\nEnd of Data\n");
        // Only the report variable (id 7) is kept; the day line (id 2) is not.
        var lights = Assert.Single(ZoneVariable.LoadAll(eso));
        // The same file without "End of Data Dictionary" or any data.
        File.WriteAllText(eso, "Program Version\n7,1,Z1,Zone Lights Electric Energy [J] !Hourly\n");

        Assert.Equal("Zone Lights Electric Energy", lights.Name);
        // 7.2E+06 J and 3.6E+06 J are 2 and 1 kWh. The expected values are those halved, with 2
        // passed to ToKwhArray.
        Assert.Equal(new[] { 1.0, 0.5 }, new[] { lights.Values }.ToKwhArray(2));
        // ToList forces the read inside the lambda, so the exception is raised where Assert.Throws
        // can catch it.
        Assert.Contains("improperly formatted", Assert.Throws<Exception>(() => ZoneVariable.LoadAll(eso).ToList()).Message);
    }
}

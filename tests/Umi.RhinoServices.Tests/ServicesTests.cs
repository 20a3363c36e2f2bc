/*
 * Tests the services layer on a real Rhino document with real service classes put together by
 * hand: UmiContext over a database file in a per-test folder, workspaces, energy simulation runs,
 * validation, template library loading and checking, project summaries and layers. xUnit makes a
 * new instance per test, so the constructor's _New document, workspace service and temp folder are
 * fresh each time, and Dispose deletes the folder. Nested fakes record what the services call
 * back, such as modified notices, validator questions, simulator inputs and pause states. The
 * helpers are used in order: Open builds a context, AddBox adds geometry on the buildings layer,
 * and Building resolves it.
 */
using System.Drawing;
using System.IO;
using System.Threading;
using Basilisk.Core;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.Core;
using Umi.RhinoServices;
using Umi.RhinoServices.AuxiliaryFiles;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.ModuleProjectSettings;
using Umi.RhinoServices.ObjectSettings;
using Umi.RhinoServices.Falsecoloring;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Progress;
using Umi.RhinoServices.Summarization;
using Umi.RhinoServices.Templates;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Validation;
using Umi.RhinoServices.Validation.Rules;
using Umi.RhinoServices.Validation.TemplateLibraryValidation;
using Umi.RhinoServices.Workspaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Umi.RhinoServices.Tests;

// The services are composed as 011's ServiceContainer and ContextResolver compose them, except that nothing here can
// hold an IRhinoFacade: its MessageBox members name WPF types, so no class implementing it loads under Mono.
public class ServicesTests : IDisposable
{
    /// <summary>
    /// A folder unique to this instance, so no two tests share files.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "umi-rs-" + Guid.NewGuid().ToString("N"))).FullName;
    readonly UmiEventSource events = new();
    /// <summary>
    /// Counts the modified notices the services raise instead of relying on the document's own
    /// flag.
    /// </summary>
    readonly DocModified modified = new();
    /// <summary>
    /// One BuildingStore is passed to every context Open makes, so store.ForObjects in a later test
    /// sees buildings added through context.AddBuildings.
    /// </summary>
    readonly BuildingStore store = new();
    readonly IWorkspaceService workspaces;
    readonly RhinoDoc doc;

    public ServicesTests()
    {
        RhinoApp.RunScript("_New", false);
        doc = RhinoDoc.ActiveDoc;
        // The workspace service roots its folders under dir and listens to events, which is how
        // NotifyProjectClosed can remove project workspaces.
        workspaces = new WorkspaceService(dir, events, new WorkspaceFactory(new FileSystem()));
    }

    public void Dispose() => Directory.Delete(dir, true);

    class DocModified : IActiveDocModifiedSetter
    {
        public int Count;
        public void SetActiveDocModified() => Count++;
    }

    /// <summary>
    /// Records every rule it is asked about and always gives the answer it was built with.
    /// </summary>
    class AnsweringValidator(bool answer) : Validator(null)
    {
        public readonly List<IBuildingValidationRule> Asked = new();
        internal override bool ShouldContinue(IBuildingValidationRule rule) { Asked.Add(rule); return answer; }
    }

    /// <summary>
    /// Gives each building monthly heating equal to its gross floor area, so stored results can be
    /// checked against geometry, and keeps the shading Breps it receives.
    /// </summary>
    class AreaSimulator : EnergySimulator
    {
        public List<Brep> Shading = new();
        public override bool IsLastBatchInProgress => true;
        public override string Name => "Area";
        public override EnergySimulationResults[] Simulate(UmiContext context, IEnumerable<Brep> shading, IEnumerable<Brep> thermalBoundaries,
            ParallelismSettings parallelismSettings, IProgressReporter progressReporter, CancellationToken token)
        {
            Shading.AddRange(shading);
            return context.Buildings.All.Select(b => new EnergySimulationResults(b.Id, b.Name, b.GrossFloorArea.Value, heating: Months(b.GrossFloorArea.Value))).ToArray();
        }
    }

    /// <summary>
    /// Its one feature property is the tallest of the buildings passed for a feature; its project
    /// data is the project name.
    /// </summary>
    class HeightProvider : ISummaryProvider
    {
        public string Name => "Heights";
        public IEnumerable<FeatureProperty> FeatureProperties(IEnumerable<IUmiBuilding> buildings, UmiContext context) => new[] { new FeatureProperty("height", buildings.Max(b => b.Height)) };
        public object ProjectData(UmiContext context) => context.ProjectName;
    }

    /// <summary>
    /// Request raises PauseRequestStatusChanged as a user would; SetIsPaused calls are logged under
    /// a lock because the waiting side runs on a pool thread.
    /// </summary>
    class Controller : IPauseController
    {
        public readonly List<bool> Paused = new();
        public event EventHandler<bool> PauseRequestStatusChanged;
        public bool IsPauseNotRequested => true;
        public void Request(bool pause) => PauseRequestStatusChanged?.Invoke(this, pause);
        public void SetIsPausable(bool isPausable) { }
        public void SetIsPaused(bool isPaused) { lock (Paused) Paused.Add(isPaused); }
        public void SetIsRunning(bool isRunning) { }
    }

    /// <summary>
    /// Twelve copies of the value, one per month.
    /// </summary>
    static double[] Months(double value) => Enumerable.Repeat(value, 12).ToArray();

    /// <summary>
    /// One part covering the whole year, whose week has seven null days; the library validator
    /// reports that as an unset day.
    /// </summary>
    static YearSchedule Year(string name) => new() { Name = name, Parts = { new() { FromMonth = 1, FromDay = 1, ToMonth = 12, ToDay = 31, Schedule = new() { Name = "Week", Days = new DaySchedule[7] } } } };

    /// <summary>
    /// Office has a core and a perimeter zone; Shed has only a core and window settings with
    /// nothing set. The core's heating coefficient of 0 and these gaps produce the failures listed
    /// in the template library test.
    /// </summary>
    static Library Templates()
    {
        var always = Year("Always");
        var zone = new ZoneDefinition
        {
            Name = "Office zone",
            Conditioning = new() { Name = "Conditioning", CoolingCoeffOfPerf = 3, HeatingCoeffOfPerf = 0 },
            Loads = new() { Name = "Loads", PeopleDensity = 0.1, EquipmentAvailabilitySchedule = always },
            Ventilation = new() { Name = "Ventilation", NatVentSchedule = always, ScheduledVentilationSchedule = always }
        };
        // The perimeter reuses the core's ventilation object, and both templates share the core
        // zone.
        var perimeter = new ZoneDefinition { Name = "Perimeter", Loads = new() { Name = "Perimeter loads", PeopleDensity = 0.05, EquipmentAvailabilitySchedule = always }, Ventilation = zone.Ventilation };
        return new Library
        {
            BuildingTemplates =
            {
                new() { Name = "Office", Core = zone, Perimeter = perimeter },
                new() { Name = "Shed", Core = zone, Windows = new() { Name = "Shed windows" } }
            }
        };
    }

    string Write(string name, string text)
    {
        var path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    // As ContextResolver builds a context; its module settings manager needs the Rhino facade and is left out.
    UmiContext Open(Library library = null, string epwPath = null, string settingsPath = null, ICollection<string> warnings = null) =>
        new(store, null, "Campus", new UmiDatabaseInterface(Path.Combine(dir, "umi.sqlite3")), ProjectSettings.FromFile(settingsPath, warnings ?? new List<string>()),
            library, null, epwPath, Helpers.ParseEpwName(epwPath), new AuxiliaryFileStore(new FileSystem(), Directory.CreateDirectory(Path.Combine(dir, "sdl-common")).FullName, modified),
            modified, workspaces, events, new Falsecolorer(null, doc), null);

    /// <summary>
    /// Makes the umi and Buildings layers on first use, then adds a 10 x 10 box of the given height
    /// at x on the buildings layer and returns its Rhino object.
    /// </summary>
    RhinoObject AddBox(double height, string name = null, double x = 0)
    {
        var buildings = doc.Layers.FindByFullPath(UmiLayers.LayerPaths.Buildings, -1);
        // FindByFullPath returns -1 when the path doesn't exist.
        if (buildings < 0) buildings = doc.CreateLayer("Buildings", doc.CreateLayer("umi", null, Color.Black), Color.Black).Index;
        var id = doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x, 0, 0), new Point3d(x + 10, 10, height))), new ObjectAttributes { LayerIndex = buildings, Name = name });
        return doc.Objects.FindId(id);
    }

    // As BuildingResolver resolves a building from its object and settings.
    UmiBuilding Building(UmiContext context, RhinoObject obj, string template = "Office", string simulator = "Area")
    {
        // GetOrCreate gives a new object default settings, whose floor height is 3 m as the stored
        // settings in a later test show.
        var s = context.BuildingSettings.GetOrCreate(obj.Id);
        var t = context.TemplateLibrary?.BuildingTemplates.FirstOrDefault(b => b.Name == template);
        // A name missing from the library still gives a building that holds only the name; wall
        // ratios are 0.4 and the roof 0.
        return t == null
            ? new UmiBuilding(obj, simulator, template, s.FloorToFloorHeight.Value, 0.4, 0.4, 0, 0.4, 0.4)
            : new UmiBuilding(obj, simulator, t, s.FloorToFloorHeight.Value, 0.4, 0.4, 0, 0.4, 0.4);
    }

    [Fact]
    public void Context_opens_on_the_project_files_and_closing_removes_its_workspace()
    {
        // Minimal EPW: the LOCATION line gives the name and DATA PERIODS the first weekday,
        // Tuesday.
        var epw = Write("city.epw", "LOCATION,Boston Logan,MA,USA\nDATA PERIODS,1,1,Data,Tuesday, 1/ 1,12/31\n");
        // Only the batch size is set; the rest keep their defaults, such as 18 °C ground
        // temperature.
        var settings = Write("project-settings.json", "{\"MaxEnergySimulationBatchSize\": 10}");
        var library = new TemplateLibraryLoader().Load(Write("library.json", Templates().ToJson()));
        var context = Open(library, epw, settings);
        UmiContext opened = null;
        var updates = 0;
        events.ProjectOpened += (_, c) => opened = c;
        events.DatabaseUpdated += (_, _) => updates++;

        events.NotifyProjectOpened(context);
        var temp = context.CreateProjectTempDir();
        // While the project is open, storing results raises DatabaseUpdated and a modified notice.
        context.StoreObjects(new IUmiObject[] { new EnergySimulationResults(Guid.NewGuid(), "B", 1) });

        Assert.Same(context, opened);
        Assert.Equal(("Boston Logan", DayOfWeek.Tuesday), (context.WeatherFileName, Helpers.FirstDayOfYear(epw)));
        Assert.Equal((10, 18d), (context.ProjectSettings.MaxEnergySimulationBatchSize, context.ProjectSettings.GroundTemperatureInDegreesCelsius));
        Assert.Equal(new[] { "Office", "Shed" }, context.TemplateLibrary.AvailableTemplateNames());
        Assert.True(updates > 0 && modified.Count > 0 && Directory.Exists(temp));

        // After close, the temp folder is gone and another store raises no DatabaseUpdated, as the
        // unchanged count shows.
        events.NotifyProjectClosed();
        var before = updates;
        context.StoreObjects(new IUmiObject[] { new EnergySimulationResults(Guid.NewGuid(), "B", 1) });

        Assert.False(Directory.Exists(temp));
        Assert.Equal(before, updates);
    }

    [Fact]
    public void Bad_project_settings_are_reset_to_defaults_with_a_warning()
    {
        var warnings = new List<string>();
        // The JSON literal null parses but yields no settings object, so defaults such as a batch
        // size of 50 are used and exactly one warning is added.
        var context = Open(settingsPath: Write("project-settings.json", "null"), warnings: warnings);

        Assert.Equal(50, context.ProjectSettings.MaxEnergySimulationBatchSize);
        Assert.StartsWith("The project settings could not be loaded", warnings.Single());
    }

    [Fact]
    public void Buildings_on_the_buildings_layer_get_settings_and_metrics_from_their_template()
    {
        var context = Open(Templates());
        var tower = AddBox(10.5, "Tower");
        // A box on the current layer, outside the buildings layer.
        doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(20, 0, 0), new Point3d(30, 10, 3))));
        var onLayer = doc.LayerTreeObjects(UmiLayers.LayerPaths.Buildings).ToArray();

        // Each object on the buildings layer becomes an Office building on the Area simulator.
        context.AddBuildings(onLayer.Select(o => Building(context, o)).ToArray());
        doc.Objects.Select(tower.Id);
        // Writes the cached settings to the database so the snapshot below reads them.
        context.FlushAllSettingsCaches();
        var building = context.Buildings.Selected(doc).Single();
        var stored = context.GetSettingsSnapshot<CommonBuildingSettings>().TryGet(tower.Id);

        Assert.Equal(new[] { tower }, onLayer);
        // 10.5 m at 3 m floor height gives 3 whole floors, an actual distance of 10.5 / 3 = 3.5
        // and a gross area of 3 x 100 = 300 m².
        Assert.Equal((3, 3.5, 300d, 22), (building.FloorCount, building.FloorToFloorDistanceActual, building.GrossFloorArea, building.Occupancy));
        Assert.Equal(("Office", "Area", 3d, 0.4), (stored.TemplateName, stored.EnergySimulatorName, stored.FloorToFloorHeight, stored.WindowToWallRatioN));
    }

    [Fact]
    public void Context_rules_keep_common_settings_single_owned_and_subsets_shrinking()
    {
        var context = Open(Templates());
        var a = Building(context, AddBox(9));
        context.AddBuildings(a);

        // A second settings type declaring TemplateName as well is rejected, so a setting has one
        // owning type.
        Assert.Throws<ArgumentException>(() => context.GetSettings<CommonBuildingSettingsCopy>());
        Assert.Equal(new IUmiBuilding[] { a }, context.WithOnlyBuildings(new[] { a }).Buildings.All);
        // A subset may only hold buildings of the context; the second building was never added, so
        // this throws.
        Assert.Throws<InvalidOperationException>(() => context.WithOnlyBuildings(new[] { a, Building(context, AddBox(6, x: 20)) }));
    }

    class CommonBuildingSettingsCopy : SettingsObject
    {
        public override string Id { get; set; }
        [UmiSetting] public string TemplateName { get; set; }
    }

    [Fact]
    public void Stored_energy_results_are_read_back()
    {
        var context = Open();
        var id = Guid.NewGuid();

        // Only heating is given, so cooling comes back empty.
        context.StoreObjects(new IUmiObject[] { new EnergySimulationResults(id, "B", 300, heating: Months(2)) });
        var read = context.GetLatestEnergyResults().Single();

        Assert.Equal((id, "B", 300d), (read.ObjectId, read.Name, read.TotalArea));
        Assert.Equal(Months(2), read.HeatingKwh);
        Assert.Empty(read.CoolingKwh);
    }

    [Fact]
    public void Energy_results_hold_only_the_series_present_with_their_resolution_and_total()
    {
        // Heating 1 and lighting 2 each month; the total is their sum, 3 per month, and a total
        // area entry is added.
        var data = new EnergySimulationResults(Guid.NewGuid(), "B", 5, heating: Months(1), lighting: Months(2)).Data;
        // 8760 values make an hourly series.
        var hourly = new EnergySimulationResults(Guid.NewGuid(), "B", 5, cooling: new double[8760]).Data;

        Assert.Equal(new[] { MetricName.Heating, MetricName.Lighting, MetricName.TotalEnergy, MetricName.TotalArea }, data.Keys);
        Assert.Equal("Month", data[MetricName.TotalEnergy].Resolution);
        Assert.Equal(Months(3), data[MetricName.TotalEnergy].Data);
        Assert.Equal("Hour", hourly[MetricName.Cooling].Resolution);
        // Monthly (12) and daily (365) series can't be mixed in one result.
        Assert.Throws<ArgumentException>(() => new EnergySimulationResults(Guid.NewGuid(), "B", 5, heating: Months(1), cooling: new double[365]));
    }

    [Fact]
    public void Validation_keeps_the_buildings_that_pass_every_rule_when_the_rest_are_ignored()
    {
        var context = Open(Templates());
        // 3 m tall gives one floor and passes both rules; 2.9 m gives no floor, and Missing names
        // no template.
        var ok = Building(context, AddBox(3));
        var noTemplate = Building(context, AddBox(9, x: 20), template: "Missing");
        var tooShort = Building(context, AddBox(2.9, x: 40));
        // Answering yes to continue drops the failing buildings and still reports the run as
        // valid.
        var validator = new AnsweringValidator(true);
        var rules = new IBuildingValidationRule[] { new UnassignedTemplateValidationRule(), new NonPositiveFloorCountValidationRule() };

        var (isValid, valid) = validator.Validate(new IUmiBuilding[] { ok, noTemplate, tooShort }, rules);
        // Everything passes, so the answer false is never asked for and the run is valid.
        var allPass = new AnsweringValidator(false).Validate(new IUmiBuilding[] { ok }, rules);

        Assert.True(isValid);
        Assert.Equal(new IUmiBuilding[] { ok }, valid);
        // Asked once per failing rule, in rule order, each rule here failing one building.
        Assert.Equal(rules, validator.Asked);
        Assert.True(allPass.isValid);
    }

    [Fact]
    public void Template_library_is_loaded_and_each_component_checked_once()
    {
        var library = new TemplateLibraryLoader().Load(Write("library.json", Templates().ToJson()));

        // Conditioning and Week are shared by both templates yet each message appears once; the
        // order is the order the validator reaches the components.
        var failures = new TemplateLibraryValidator(new DefaultTemplateLibraryValidationRuleset()).Validate(library.BuildingTemplates).Select(f => f.Message);

        Assert.Equal(new[]
        {
            "Zone conditioning settings 'Conditioning' has a nonpositive coefficient of heating performance",
            "Week schedule 'Week' has at least one unset day",
            "Building template 'Shed' has no set perimeter zone",
            "Window settings 'Shed windows' has no set AFN schedule",
            "Window settings 'Shed windows' has no set window construction",
            "Window settings 'Shed windows' has no set shading schedule",
            "Window settings 'Shed windows' has no set zone mixing schedule",
        }, failures);
    }

    [Fact]
    public void Template_libraries_load_by_extension_and_old_xml_falls_back_to_the_legacy_reader()
    {
        // XML with this old root element is read by the legacy reader.
        var legacy = Write("legacy.xml", "<TemplateLibrary><Templates><BuildingTemplate><Name>Old</Name></BuildingTemplate></Templates></TemplateLibrary>");

        Assert.Equal(new[] { "Old" }, new TemplateLibraryLoader().Load(legacy).AvailableTemplateNames());
        // Extension matching is case-sensitive, so .JSON is rejected as unknown.
        Assert.Contains("unknown extension", Assert.Throws<ArgumentException>(() => new TemplateLibraryLoader().Load(Write("lib.JSON", "{}"))).Message);
        // A JSON parse error surfaces with the file name in its message.
        Assert.Contains("broken.json", Assert.ThrowsAny<Exception>(() => new TemplateLibraryLoader().Load(Write("broken.json", "{"))).Message);
    }

    [Fact]
    public void Workspaces_live_as_long_as_their_lifetime()
    {
        var projectSession = workspaces.CreateNew(WorkspaceLifetime.ProjectSession);
        var computation = workspaces.CreateNew(WorkspaceLifetime.Computation);
        var temporary = workspaces.CreateNew(WorkspaceLifetime.Temporary);
        string file;
        // A workspace made without a lifetime is disposed at once; its file is gone by the check
        // after close.
        using (var transient = workspaces.CreateNew()) file = transient.SaveText("a.txt", "x");

        events.NotifyProjectClosed();
        // Closing the project removes the ProjectSession workspace and keeps the Computation and
        // Temporary ones.
        Assert.Equal((false, true, true, false), (Directory.Exists(projectSession.RootPath), Directory.Exists(computation.RootPath), Directory.Exists(temporary.RootPath), File.Exists(file)));

        workspaces.DeleteSessionWorkspaces();
        // DeleteSessionWorkspaces removes the Computation workspace but keeps the Temporary one.
        Assert.Equal((false, true), (Directory.Exists(computation.RootPath), Directory.Exists(temporary.RootPath)));
    }

    [Fact]
    public void Leftover_project_and_session_workspaces_are_recovered_and_others_left_alone()
    {
        // Three leftover folders, of project, session and transient kind, made before the service
        // knows of them.
        var leftovers = new[] { "umi.project.a", "umi.session.b", "umi.transient.c" }.Select(d => Directory.CreateDirectory(Path.Combine(dir, d)).FullName).ToArray();

        workspaces.RecoverExisting(dir);
        events.NotifyProjectClosed();
        var afterClose = leftovers.Select(Directory.Exists).ToArray();
        workspaces.DeleteSessionWorkspaces();

        // The project folder goes at close, the session one at DeleteSessionWorkspaces, and the
        // transient one stays.
        Assert.Equal(new[] { false, true, true }, afterClose);
        Assert.Equal(new[] { false, false, true }, leftovers.Select(Directory.Exists));
    }

    [Fact]
    public void Energy_simulation_runs_each_building_on_its_registered_simulator_and_stores_the_results()
    {
        var context = Open(Templates());
        var registrar = new EnergySimulatorRegistrar();
        var simulator = new AreaSimulator();
        registrar.RegisterSimulator(simulator);
        var simulated = Building(context, AddBox(10.5));
        // No simulator is registered as Gone, so this building is given NullEnergySimulator.
        var unassigned = Building(context, AddBox(6, x: 20), simulator: "Gone");
        context.AddBuildings(simulated, unassigned);

        // One run set per simulator, using each building's solid Brep; the 6 m building ends up as
        // shading for the Area run.
        var runSets = new SimulatorResolver(context.Buildings.All.ToArray(), registrar).CreateRunSets(b => b.Geometry.AsSolidBrep())
            .Select(r => r.ApplyValidator(new AnsweringValidator(true))).ToArray();
        // Each simulation works on a context narrowed to its accepted buildings.
        var simulations = runSets.Select(r => new EnergySimulation(r.Simulator, context.WithOnlyBuildings(r.AcceptedBuildings), r.Shading, new Brep[0])).ToArray();
        var results = simulations.SelectMany(s => s.Run(ParallelismSettings.Current, new NullProgressReporter(), CancellationToken.None)).ToArray();
        // Wraps the finished results as a started dispatch and saves them to the project; Wait
        // blocks until the save ends.
        EnergySimulationDispatchResult.Started(Task.FromResult(EnergySimulationsResult.Success(results))).SaveAfterSuccessfulRun(context).Wait();

        // Ordered so the null simulator comes last.
        Assert.Equal(new EnergySimulator[] { simulator, NullEnergySimulator.Instance }, runSets.Select(r => r.Simulator).OrderBy(s => s is NullEnergySimulator));
        Assert.Equal(6, simulator.Shading.Single().GetBoundingBox(true).Max.Z);
        var stored = context.GetLatestEnergyResults().Single();
        Assert.Equal(simulated.Id, stored.ObjectId);
        // Heating is the 10.5 m building's floor area, 300, in each month.
        Assert.Equal(Months(300), stored.HeatingKwh);
    }

    [Fact]
    public void Checkpoints_hold_a_simulation_while_paused_until_unpaused_or_cancelled()
    {
        var checkpoints = new CheckpointManager();
        var controller = new Controller();
        // A pause before any simulation has started is refused.
        Assert.False(checkpoints.Pause());

        checkpoints.StartSimulation();
        checkpoints.Connect(controller);
        controller.Request(true);
        // The wait runs on a pool thread so the test can see it block while paused.
        var waiting = Task.Run(() => checkpoints.WaitForUnpause(CancellationToken.None));
        // Still blocked after 200 ms.
        Assert.False(waiting.Wait(200));
        controller.Request(false);
        Assert.True(waiting.Wait(5000));

        controller.Request(true);
        using var cts = new CancellationTokenSource(200);
        // Cancelling the token ends a paused wait with OperationCanceledException.
        Assert.Throws<OperationCanceledException>(() => checkpoints.WaitForUnpause(cts.Token));
        Assert.True(checkpoints.CompleteSimulation());
        controller.Request(true);
        // After completion a pause request no longer blocks the wait.
        checkpoints.WaitForUnpause(CancellationToken.None);

        // Three of the four requests were forwarded; the one after completion was not.
        Assert.Equal(new[] { true, false, true }, controller.Paused);
    }

    [Fact]
    public void Project_summary_has_a_ground_footprint_and_provider_data_per_named_building()
    {
        var context = Open(Templates());
        // Two boxes named Tower and one unnamed; only the named ones form a feature, giving two
        // features in all.
        context.AddBuildings(Building(context, AddBox(10.5, "Tower")), Building(context, AddBox(3, "Tower", x: 20)), Building(context, AddBox(6, x: 40)));

        var summary = new ProjectSummaryFactory(new BuildingGeometryProvider(), new ISummaryProvider[] { new HeightProvider() }).CreateSummary(context, 0.01);
        // Tower's feature has two footprint polygons, one per box of that name.
        var tower = summary.features.Single(f => f.geometry.coordinates.Length == 2);

        Assert.Equal(2, summary.features.Count);
        // The provider receives both Tower boxes, and the larger height, 10.5, is kept.
        Assert.Equal(10.5, tower.properties["height"]);
        // SignedArea returns twice the area here: 200 / 2 = 100 m² per 10 x 10 footprint.
        Assert.All(tower.geometry.coordinates, polygon => Assert.Equal(100, polygon.Single().SignedArea() / 2, 6));
        Assert.Equal("Campus", summary.project["Heights"]);
        Assert.Empty(summary.warnings);
    }

    [Fact]
    public void BuildingStore_searches_visible_buildings_unless_asked_for_all()
    {
        var context = Open(Templates());
        var shown = Building(context, AddBox(9));
        var hidden = Building(context, AddBox(9, x: 20));
        context.AddBuildings(shown, hidden);
        doc.Objects.Hide(hidden.Id, true);
        var ids = new[] { shown.Id, hidden.Id };

        // By default only visible buildings are returned; visible: false returns both.
        Assert.Equal(new IUmiBuilding[] { shown }, store.ForObjects(ids));
        Assert.Equal(2, store.ForObjects(ids, visible: false).Count());
    }

    [Fact]
    public void Module_settings_fall_back_to_the_module_default_when_unreadable()
    {
        var handler = new DefaultProjectSettingsHandler<List<string>>("m.json", () => new List<string> { "default" });
        var stream = new MemoryStream();
        // Serialized into the stream so the same bytes can be read back.
        handler.Serialize(new List<string> { "saved" }, stream);

        Assert.Equal(new[] { "saved" }, (List<string>)handler.Deserialize(new MemoryStream(stream.ToArray())));
        // An empty stream can't be read, so the handler returns the list from the default factory.
        Assert.Equal(new[] { "default" }, (List<string>)handler.Deserialize(new MemoryStream(new byte[0])));
    }

    [Fact]
    public void Umi_layers_are_created_once_with_the_building_sublayers()
    {
        // The extension method creates the layers and returns true only the first time.
        Assert.True(doc.CreateUmiLayers());
        Assert.False(doc.CreateUmiLayers());
        Assert.All(new[] { "umi::Site", "umi::Buildings::Walls", "umi::Buildings::Window", "umi::Buildings::Ceiling" }, path => Assert.True(doc.Layers.FindByFullPath(path, -1) >= 0));
    }
}

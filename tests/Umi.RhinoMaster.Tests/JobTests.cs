/*
 * Tests the plug-in's parts that run outside commands by calling them directly: CSV template
 * library export and import, save coordination on idle and at shutdown, title rewriting, recent
 * projects, layers, window previews, hourly result export and the deleter's check tree. Small
 * fakes nested in the class take the place of the saver, the title monitor and rewriter and the
 * recent-projects storage. Each test drives the real class through its event handlers or methods,
 * then inspects what the fake received. Tests that need a project or buildings use Host's Open and
 * Building.
 */
using System.Globalization;
using Basilisk.Core;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.RhinoMaster.GeometryPreviewing;
using Umi.RhinoMaster.RecentProjects;
using Umi.RhinoMaster.Saving;
using Umi.RhinoMaster.TemplateLibraryCsv.Export;
using Umi.RhinoMaster.TemplateLibraryCsv.Import;
using Umi.RhinoMaster.TitleRewriting;
using Umi.RhinoMaster.Viewer;
using Umi.RhinoMaster.ViewModels;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Summarization;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;
using Xunit;

namespace Umi.RhinoMaster.Tests;

public class JobTests : Host
{
    /// <summary>
    /// Puts exactly one component in every Library list and wires them to each other as a real
    /// template references its parts, so a CSV round trip has references of each kind to restore.
    /// The one all-ones day fills all seven week days, and one year schedule is shared by loads,
    /// hot water, ventilation and window settings.
    /// </summary>
    static Library FullLibrary()
    {
        // SubstitutionRatePattern is an array of values, and its round trip is checked on its own
        // at the end of the first test.
        var concrete = new OpaqueMaterial { Name = "Concrete", Density = 2400, SubstitutionRatePattern = new[] { 1, 0.5 } };
        var glass = new GlazingMaterial { Name = "Glass" };
        var air = new GasMaterial { Name = "Air", GasType = "Air" };
        var wall = new OpaqueConstruction { Name = "Wall", Layers = { new MaterialLayer<OpaqueMaterial> { Material = concrete, Thickness = 0.2 } } };
        // Glass, air, glass: import must keep layer order and find the glass material for both
        // outer layers.
        var window = new WindowConstruction
        {
            Name = "Window",
            Layers = { new() { Material = glass, Thickness = 0.006 }, new() { Material = air, Thickness = 0.012 }, new() { Material = glass, Thickness = 0.006 } }
        };
        var frame = new StructureInformation { Name = "Frame", MassRatios = { new MassRatios { Material = concrete, NormalRatio = 0.5, HighLoadRatio = 0.7 } } };
        var day = new DaySchedule { Name = "On", Values = Enumerable.Repeat(1.0, 24).ToArray() };
        var week = new WeekSchedule { Name = "Week", Days = Enumerable.Repeat(day, 7).ToArray() };
        // February 5 to March 10: each day differs from its month and both days are 12 or less, so
        // swapped fields would still parse as valid dates and only the exact values (2, 5, 3, 10)
        // catch it.
        var year = new YearSchedule { Name = "Year", Parts = { new YearSchedulePart { FromMonth = 2, FromDay = 5, ToMonth = 3, ToDay = 10, Schedule = week } } };
        var loads = new ZoneLoads { Name = "Loads", PeopleDensity = 0.1, OccupancySchedule = year };
        var conditioning = new ZoneConditioning { Name = "Conditioning", HeatingSetpoint = 20 };
        var constructions = new ZoneConstructions { Name = "Constructions", Facade = wall, Roof = wall };
        var dhw = new DomesticHotWaterSettings { Name = "Dhw", WaterSchedule = year };
        var ventilation = new ZoneVentilation { Name = "Ventilation", Infiltration = 0.3, NatVentSchedule = year };
        var zone = new ZoneDefinition { Name = "Zone", Loads = loads, Conditioning = conditioning, Constructions = constructions, DomesticHotWater = dhw, Ventilation = ventilation };
        var windows = new WindowSettings { Name = "Windows", Construction = window, AfnWindowAvailability = year };
        return new Library
        {
            OpaqueMaterials = { concrete }, GlazingMaterials = { glass }, GasMaterials = { air }, OpaqueConstructions = { wall }, WindowConstructions = { window },
            StructureDefinitions = { frame }, DaySchedules = { day }, WeekSchedules = { week }, YearSchedules = { year }, ZoneLoads = { loads },
            ZoneConditionings = { conditioning }, ZoneConstructionSets = { constructions }, DomesticHotWaterSettings = { dhw }, VentilationSettings = { ventilation },
            Zones = { zone }, WindowSettings = { windows },
            BuildingTemplates = { new BuildingTemplate { Name = "Office", Core = zone, Perimeter = zone, Structure = frame, Windows = windows, DefaultWindowToWallRatio = 0.4 } }
        };
    }

    [Fact]
    public void Template_library_goes_to_one_csv_per_type_and_back_with_its_references()
    {
        // The exporter writes its CSVs into Dir and the importer reads that same folder back.
        new LibraryExporter().Export(FullLibrary(), Dir);
        var result = new LibraryImporter(Dir).Import();

        Assert.Null(result.Error);
        var library = result.Library;
        // Every Library property is a list, and after import each must hold exactly one item, as
        // FullLibrary put one in each.
        Assert.All(typeof(Library).GetProperties(), p => Assert.Single((System.Collections.IEnumerable)p.GetValue(library)));
        var template = library.BuildingTemplates[0];
        // Assert.Same: a reference comes back as the very instance held in the imported list, not
        // a separate copy with the same name.
        Assert.Same(library.Zones[0], template.Core);
        Assert.Same(library.YearSchedules[0], template.Core.Loads.OccupancySchedule);
        // Days[6] is the last week day; all seven were the same day schedule, so all 24 values
        // must be present in that slot too.
        Assert.Equal(Enumerable.Repeat(1.0, 24), library.YearSchedules[0].Parts[0].Schedule.Days[6].Values);
        Assert.Equal(new[] { "Glass", "Air", "Glass" }, library.WindowConstructions[0].Layers.Select(l => l.Material.Name));
        Assert.Equal((0.2, 2400d), (library.OpaqueConstructions[0].Layers[0].Thickness, library.OpaqueConstructions[0].Layers[0].Material.Density));
        Assert.Equal(0.7, library.StructureDefinitions[0].MassRatios[0].HighLoadRatio);
        Assert.Equal(new[] { 1, 0.5 }, library.OpaqueMaterials[0].SubstitutionRatePattern);
    }

    [Fact]
    public void Template_library_with_empty_component_lists_imports_back_equal()
    {
        // Only a building template is filled in, so every other type is exported with no rows.
        var library = new Library { BuildingTemplates = { new BuildingTemplate { Name = "Office", DefaultWindowToWallRatio = 0.4 } } };
        new LibraryExporter().Export(library, Dir);
        var result = new LibraryImporter(Dir).Import();

        Assert.Null(result.Error);
        // Local helper giving a list's component names; the cast to LibraryComponent lets one
        // helper read lists of different element types.
        IEnumerable<string> Names(Library l, System.Reflection.PropertyInfo p) => ((System.Collections.IEnumerable)p.GetValue(l)).Cast<LibraryComponent>().Select(c => c.Name);
        // Comparing names list by list requires the empty lists to stay empty and the template to
        // come back.
        Assert.All(typeof(Library).GetProperties(), p => Assert.Equal(Names(library, p), Names(result.Library, p)));
    }

    [Fact]
    public void Year_schedule_dates_keep_day_and_month_on_a_day_first_culture()
    {
        // The culture belongs to the thread, so the old one is saved and put back in finally.
        var culture = Thread.CurrentThread.CurrentCulture;
        // en-GB writes and reads dates day first.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
        try
        {
            new LibraryExporter().Export(FullLibrary(), Dir);
            // Both export and import run under en-GB.
            var part = new LibraryImporter(Dir).Import().Library.YearSchedules[0].Parts[0];
            Assert.Equal((2, 5, 3, 10), (part.FromMonth, part.FromDay, part.ToMonth, part.ToDay));
        }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
    }

    /// <summary>
    /// Keeps every save it is asked to execute and reports success, so the test sees which saves
    /// ran and in what order.
    /// </summary>
    class RecordingSaver : ISaver
    {
        public readonly List<PreparedSave> Saved = new();
        public SaveResult Execute(PreparedSave save, bool notifyEventHandlers)
        {
            Saved.Add(save);
            return SaveResult.Success(Array.Empty<string>());
        }
    }

    [Fact]
    public void Command_saves_run_on_idle_and_a_pending_autosave_when_rhino_closes()
    {
        var saver = new RecordingSaver();
        // The real coordinator executes saves through the recording saver; the failure reporter
        // has nothing to report because every save succeeds.
        var coordinator = new SaveCoordinator(new SaveFailureReporter(), saver);
        // A real workspace service rooted in Dir, so the shutdown handler's removal of the session
        // workspace can be checked on disk.
        var workspaces = new WorkspaceService(Dir, UmiEventSource.Instance, new WorkspaceFactory(new FileSystem()));
        var session = workspaces.CreateNew(WorkspaceLifetime.Session).RootPath;
        // Only the initiator varies between saves; the paths are never opened because the saver
        // only records.
        PreparedSave Save(SaveInitiator initiator) => new("a.umi", "a.3dm", null, initiator, false, new ProjectSummary());

        coordinator.SetPendingSave(Save(SaveInitiator.Command));
        // A pending command save is executed on idle and becomes the first recorded save.
        coordinator.OnIdle(null, EventArgs.Empty);
        // Rhino's own autosave writes no document, so a pending autosave is dropped on idle.
        coordinator.SetPendingSave(Save(SaveInitiator.AutosaveOrRhinoShutdown));
        coordinator.OnIdle(null, EventArgs.Empty);
        var atShutdown = Save(SaveInitiator.AutosaveOrRhinoShutdown);
        coordinator.SetPendingSave(atShutdown);
        // Closing Rhino executes the pending autosave, the second recorded save, and removes the
        // session workspace.
        new ShutdownHandler(coordinator, workspaces).OnRhinoClosing(null, EventArgs.Empty);

        Assert.Equal(new[] { SaveInitiator.Command, SaveInitiator.AutosaveOrRhinoShutdown }, saver.Saved.Select(s => s.Initiator).ToArray());
        // The recorded object is the one handed to SetPendingSave, not a copy.
        Assert.Same(atShutdown, saver.Saved[1]);
        Assert.False(Directory.Exists(session));
    }

    /// <summary>
    /// Records whether the manager is subscribed, and raises TitleChanged on Change as if Rhino had
    /// replaced the title.
    /// </summary>
    class Monitor : ITitleMonitor
    {
        public bool Attached;
        public event EventHandler TitleChanged;
        public void Attach() => Attached = true;
        public void Detach() => Attached = false;
        public void Change() => TitleChanged?.Invoke("Rhino.3dm - Rhino", EventArgs.Empty);
    }

    /// <summary>
    /// Collects each name the manager writes into the title.
    /// </summary>
    class Rewriter : ITitleRewriter
    {
        public readonly List<string> Titles = new();
        public void RewriteTitle(string newFilename) => Titles.Add(newFilename);
    }

    [Fact]
    public void Title_shows_the_bundle_again_after_rhino_resets_it()
    {
        var context = Open();
        var monitor = new Monitor();
        var rewriter = new Rewriter();
        // The name to show is the file name of LastBundlePath, Campus.umi.
        var manager = new TitleRewriteManager(new ContextService(), new LastBundlePathService { LastBundlePath = Path.Combine(Dir, "Campus.umi") }, monitor, rewriter, null, new SaveHookBypasser());

        manager.OnProjectOpened(null, context);
        manager.OnIdle(null, EventArgs.Empty);
        // A second idle with nothing new adds no title; across all idle calls only three rewrites
        // happen.
        manager.OnIdle(null, EventArgs.Empty);
        monitor.Change();
        manager.OnIdle(null, EventArgs.Empty);
        // A save reported with exportSelected true and then one with false; together with the open
        // and the title reset they give the three expected titles.
        manager.OnEndSaveDocument(exportSelected: true);
        manager.OnIdle(null, EventArgs.Empty);
        manager.OnEndSaveDocument(exportSelected: false);
        manager.OnIdle(null, EventArgs.Empty);
        // Closing the project detaches the monitor, so Attached ends false.
        manager.OnProjectClosed(null, EventArgs.Empty);

        Assert.Equal(new[] { "Campus.umi", "Campus.umi", "Campus.umi" }, rewriter.Titles);
        Assert.False(monitor.Attached);
    }

    /// <summary>
    /// In-memory recent-projects storage: each read starts from the bytes of the last serialization
    /// stream that was disposed.
    /// </summary>
    class Store : IRecentProjectsStreamProvider
    {
        byte[] bytes = Array.Empty<byte>();
        public Stream CreateDeserializationStream() => new MemoryStream(bytes);
        public Stream CreateSerializationStream() => new Saving(this);
        /// <summary>
        /// Only disposal copies the buffer into the store, so bytes written to a stream that is
        /// never disposed are not kept.
        /// </summary>
        class Saving(Store store) : MemoryStream
        {
            protected override void Dispose(bool disposing)
            {
                store.bytes = ToArray();
                base.Dispose(disposing);
            }
        }
    }

    [Fact]
    public void Splash_screen_lists_recent_projects_latest_first_and_drops_one_whose_bundle_is_gone()
    {
        var store = new Store();
        // A real empty bundle file, so A exists on disk while Gone.umi is never created.
        var a = Write("A.umi", "");
        var recent = new RecentProjectsService(new RecentProjectsSerializer(), store);
        recent.AddRecentProject("A", a);
        recent.AddRecentProject("Gone", Path.Combine(Dir, "Gone.umi"));
        // Adding A again moves it to the front instead of adding a second entry, giving A then
        // Gone.
        recent.AddRecentProject("A", a);

        // A new service over the same store reads the list back, so this checks what was persisted
        // rather than what one service holds.
        var splash = new SplashScreenViewModel(new RecentProjectsService(new RecentProjectsSerializer(), store));
        Assert.Equal(new[] { "A", "Gone" }, splash.RecentProjects.Select(p => p.Name));
        // Opening the entry whose bundle is missing removes it from the stored list, as the next
        // fresh read shows.
        splash.OpenRecentProjectCommand.Execute(splash.RecentProjects[1]);

        Assert.Equal(new[] { a }, new RecentProjectsService(new RecentProjectsSerializer(), store).CurrentlyKnownProjects.Select(p => p.Path));
    }

    [Fact]
    public void Layers_manager_creates_the_umi_layers_once_and_moves_objects_onto_the_buildings_layer()
    {
        var layers = new UmiLayersManager();
        var id = Doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(0, 0, 0), new Point3d(1, 1, 1))));

        // The first call creates the layers and returns true; the second finds them and returns
        // false.
        Assert.Equal((true, false), (layers.CreateUmiLayers(Doc), layers.CreateUmiLayers(Doc)));
        Assert.False(layers.IsOnUmiBuildingsLayer(id, Doc));
        // The box was added on the current layer, so it is off the buildings layer until moved.
        Assert.True(layers.MoveObjectToBuildingsSuperlayer(id, Doc));
        Assert.True(layers.IsOnUmiBuildingsLayer(id, Doc, superlayerOnly: true));
    }


    [Fact]
    public void Window_previews_give_a_band_per_storey_on_each_wall_and_a_scaled_skylight()
    {
        var context = Open();
        // With a null template, Building still adds a 10 x 10 x 6 box on the buildings layer.
        var id = Building(null);
        // A roof ratio of 0.25 on the 10 x 10 roof gives 25 m²; a square of that area is 5 wide,
        // the width checked below.
        context.ApplySettingsUpdates(new[] { id }, s => s.WindowToWallRatioRoof = 0.25);
        using var info = new PreviewGenerationInfo(context.Buildings.TryGet(id));

        var previews = new WindowPreviewFactory(System.Drawing.Color.Teal).CreatePreviews(info).Cast<WindowPreview>().ToList();

        // 9 previews = 4 walls x 2 storeys of the 6 m box + 1 skylight.
        Assert.Equal(9, previews.Count);
        // The skylight is the only preview lying above the 6 m roof.
        var skylight = previews.Single(p => p.Geometry.GetBoundingBox(false).Min.Z > 6);
        // The third argument compares the width with 5 to six decimal places.
        Assert.Equal(5, skylight.Geometry.GetBoundingBox(false).Max.X - skylight.Geometry.GetBoundingBox(false).Min.X, 6);
    }

    [Fact]
    public void Skylights_go_only_on_roofs_sloped_less_than_45_degrees()
    {
        var context = Open();
        // Height 10 tan 50°, about 11.92, so the triangle's sloped side rises at 50° over its 10
        // base, steeper than 45°.
        var h = 10 * Math.Tan(50 * Math.PI / 180);
        // The triangle lies in the xz plane; extruding it 10 with caps gives a closed prism whose
        // sloped face is its roof.
        var prism = Extrusion.Create(new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(0, 0, h), new Point3d(0, 0, 0) }), 10, true).ToBrep();
        var id = Building(null, geometry: prism);
        // Wall ratios of 0 leave only a skylight possible, and the 0.25 roof ratio alone must
        // produce none.
        context.ApplySettingsUpdates(new[] { id }, s => (s.WindowToWallRatioE, s.WindowToWallRatioN, s.WindowToWallRatioS, s.WindowToWallRatioW, s.WindowToWallRatioRoof) = (0, 0, 0, 0, 0.25));
        using var info = new PreviewGenerationInfo(context.Buildings.TryGet(id));

        Assert.Empty(new WindowPreviewFactory(System.Drawing.Color.Teal).CreatePreviews(info));
    }

    [Fact]
    public void Hourly_lines_too_long_to_draw_are_still_exported_as_csv()
    {
        var id = Guid.NewGuid();
        // Hourly resolution; the series below has 8760 values, one per hour of a 365-day year.
        var heating = new MetricSettingsSeries("SDL/Heating", "kWh", "Hourly");
        // Values cycle 0, 1.5, 3 … 34.5 through each day, from i % 24 * 1.5.
        var results = new ObjectResults(id, "Tower", new Dictionary<MetricIdentifier, IList<double>> { { new MetricIdentifier("SDL/Heating"), Enumerable.Range(0, 8760).Select(i => i % 24 * 1.5).ToList() } });

        var render = Generate.LinesSeparate(null, new[] { results }, new[] { heating });
        var csv = Path.Combine(Dir, "export.csv");
        render.Exporter(csv);

        // Drawing is switched off for this series, yet Exporter still writes the file.
        Assert.False(render.RenderChart);
        var lines = File.ReadAllLines(csv);
        // Hour columns are numbered from 1 after the five descriptive columns.
        Assert.StartsWith("Building Id,Building Name,Metric,Units,Resolution,1,2,", lines[0]);
        // The row repeats id, name, metric, units and resolution, then the hourly values.
        Assert.StartsWith($"{id},Tower,SDL/Heating,kWh,Hourly,0,1.5,3,", lines[1]);
    }

    [Fact]
    public void Deleter_entries_check_their_children_and_show_a_mixed_selection_as_unknown()
    {
        // Leaf entries have null children.
        var children = new[] { new DeletionEntry("SDL/Heating", null), new DeletionEntry("SDL/Cooling", null) };
        var root = new DeletionEntry("SDL", children);

        children[0].IsChecked = true;
        // One child of two checked makes the parent null, the indeterminate state.
        var mixed = root.IsChecked;
        children[1].IsChecked = true;
        var all = root.IsChecked;
        // Unchecking the parent passes false down to every child.
        root.IsChecked = false;

        Assert.Equal(((bool?)null, (bool?)true), (mixed, all));
        Assert.All(children, c => Assert.False(c.IsChecked));
    }
}

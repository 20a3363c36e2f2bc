/*
 * Tests the mobility module in a fresh Rhino document and temporary directory. Helpers draw
 * streets as line curves, place amenity points on per-amenity layers, add building boxes and build
 * a street network from lines. Open assembles an UmiContext by hand, with a project settings
 * manager that only holds this test's amenities profile. The tests cover routing a building to its
 * nearest amenities and scoring them, amenity layer creation, profile export and bundle round
 * trips, report text, the network conduit, GeoJSON destination summaries, street distances,
 * neighbourhood penalties and category score limits. Each test gets a new default profile, which
 * some tests change.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.Core;
using Umi.Mobility;
using Umi.Mobility.Amenities;
using Umi.Mobility.GeoJson;
using Umi.Mobility.RhinoCommands;
using Umi.RhinoServices;
using Umi.RhinoServices.AuxiliaryFiles;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Falsecoloring;
using Umi.RhinoServices.ModuleProjectSettings;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Umi.Mobility.Tests;

// MobilityPlugIn holds a WPF control, so under Mono it cannot load: nothing here goes through it.
public class MobilityTests : IDisposable
{
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "umi-mo-" + Guid.NewGuid().ToString("N"))).FullName;
    readonly RhinoDoc doc;
    /// <summary>
    /// A fresh default profile per test; Named looks amenities up in it, and a test can change it
    /// without affecting others.
    /// </summary>
    readonly AmenitiesProfile profile = AmenitiesProfile.CreateDefault();

    public MobilityTests()
    {
        RhinoApp.RunScript("_New", false);
        doc = RhinoDoc.ActiveDoc;
    }

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// A setter that ignores calls, for the auxiliary file store and the context.
    /// </summary>
    class Modified : IActiveDocModifiedSetter { public void SetActiveDocModified() { } }

    // As ContextResolver builds a context. Its ProjectSettingsManager needs a Rhino facade, which names WPF types, so it is
    // made bare and given the profile as the handler would load it.
    UmiContext Open()
    {
        // GetUninitializedObject runs no constructor, so the manager has only the private settings
        // field set next, and every other field keeps its default.
        var settings = (ProjectSettingsManager)FormatterServices.GetUninitializedObject(typeof(ProjectSettingsManager));
        // The field is found by its name through reflection, so renaming it breaks this at run
        // time rather than at compile time.
        typeof(ProjectSettingsManager).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(settings, new Dictionary<Type, object> { [typeof(AmenitiesProfile)] = profile });
        var events = new UmiEventSource();
        return new UmiContext(new BuildingStore(), null, "Mobility", new UmiDatabaseInterface(Path.Combine(dir, "umi.sqlite3")), new ProjectSettings(),
            null, null, null, null, new AuxiliaryFileStore(new FileSystem(), dir, new Modified()), new Modified(),
            new WorkspaceService(dir, events, new WorkspaceFactory(new FileSystem())), events, new Falsecolorer(null, doc), settings);
    }

    /// <summary>
    /// Splits the path on "::" and creates each level under the one before it, returning the
    /// deepest layer.
    /// </summary>
    Layer Layer(string path)
    {
        Layer parent = null;
        foreach (var name in path.Split(new[] { "::" }, StringSplitOptions.None))
            parent = doc.CreateLayer(name, parent, Color.Black, true);
        return parent;
    }

    void Street(double x0, double y0, double x1, double y1) =>
        doc.Objects.Add(new LineCurve(L(x0, y0, x1, y1)), new ObjectAttributes { LayerIndex = Layer(UmiLayers.LayerPaths.Streets).Index });

    /// <summary>
    /// The sublayer under umi::Mobility amenities takes the amenity's name, as for Coffee and
    /// Grocery stores below.
    /// </summary>
    void Amenity(string name, double x, double y) =>
        doc.Objects.Add(new Rhino.Geometry.Point(new Point3d(x, y, 0)), new ObjectAttributes { LayerIndex = Layer("umi::Mobility amenities::" + name).Index });

    /// <summary>
    /// A 20×20 box, 10 tall, centred on (x, y).
    /// </summary>
    UmiBuilding Building(double x, double y) =>
        new(doc.Objects.FindId(doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x - 10, y - 10, 0), new Point3d(x + 10, y + 10, 10))), new ObjectAttributes { LayerIndex = Layer("umi::Buildings").Index })));

    static Line L(double x0, double y0, double x1, double y1) => new(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0));

    static Network Network(params Line[] streets)
    {
        // 0.001 is the network's tolerance.
        var n = new Network(0.001);
        foreach (var s in streets) n.AddStreet(s);
        return n;
    }

    Amenity Named(string name) => profile.Amenities.Single(a => a.Name == name);

    [Fact]
    public void Simulation_routes_a_building_along_the_streets_to_its_nearest_amenities_and_scores_them()
    {
        // Two crossing streets: y = 0 from x 0 to 1000, and x = 500 from y -500 to 500.
        Street(0, 0, 1000, 0);
        Street(500, -500, 500, 500);
        Amenity("Grocery stores", 800, 10);
        Amenity("Coffee", 500, 400);
        Amenity("Coffee", 520, 300);
        var tol = doc.ModelAbsoluteTolerance;

        // As UmiSimulateMobility runs it.
        var network = new Network(tol);
        // Each street curve is split into its segments, and each segment becomes a street.
        foreach (var s in doc.UmiSite().Streets(true).ToCurves(tol).SelectMany(c => c.Segments())) network.AddStreet(s);
        var sinks = Simulation.LocateAmenities(profile.Amenities, doc);
        foreach (var sink in sinks.Values.SelectMany(x => x)) network.AddDestination(sink.Location);
        var buildings = Simulation.SetupDepartureBuildings(new[] { Building(100, 20) }, new CentroidCache(), profile.Amenities).ToArray();
        foreach (var b in buildings) network.AddDeparturePoint(b.StartPoint);
        // The graph is built only after all streets, destinations and departure points have been
        // added.
        network.BuildGraphIfNeeded();
        Simulation.GenerateAndAttachTrips(buildings, sinks, network, tol);
        var scores = buildings[0].GetCategoryScores(profile.Walkability);

        var d = buildings[0].Destinations;
        // The building at (100, 20) reaches the street near (100, 0) and travels 700 along it to
        // the grocery near (800, 0); the 20 and 10 offsets from the street are not counted.
        Assert.Equal(new[] { 700d }, d[Named("Grocery stores")].Select(x => Math.Round(x.Distance, 6)));
        // Coffee at (520, 300): 400 to the crossing plus 300 up is 700. Coffee at (500, 400): 400
        // + 400 = 800. They are listed nearest first.
        Assert.Equal(new[] { 700d, 800d }, d[Named("Coffee")].Select(x => Math.Round(x.Distance, 6)));
        // With no bank drawn, the single bank destination has an infinite distance.
        Assert.True(double.IsPositiveInfinity(d[Named("Banks")].Single().Distance));
        Assert.Equal(3 * profile.Walkability(700), scores[Named("Grocery stores")], 9);
        // The two coffee destinations are weighted 5 and 3, divided by 8, then multiplied by 2.
        Assert.Equal((5 * profile.Walkability(700) + 3 * profile.Walkability(800)) / 8 * 2, scores[Named("Coffee")], 9);
        // The overall score is the sum of the category scores divided by 15.
        Assert.Equal(scores.Values.Sum() / 15, DepartureBuilding.GetOverallScore(scores), 9);
    }

    [Fact]
    public void Amenity_layers_are_made_under_umi_one_per_amenity_except_parks()
    {
        var context = Open();

        // The command fails until a top-level umi layer exists.
        Assert.Equal(Rhino.Commands.Result.Failure, new CreateAmenityLayers().Run(doc, context, Rhino.Commands.RunMode.Scripted));
        Layer("umi");
        Assert.Equal(Rhino.Commands.Result.Success, new CreateAmenityLayers().Run(doc, context, Rhino.Commands.RunMode.Scripted));

        var parent = doc.Layers.FindByFullPath("umi::Mobility amenities", -1);
        // The children of umi::Mobility amenities must be named after each amenity other than
        // Parks, in profile order.
        Assert.Equal(profile.Amenities.Where(a => a.Name != "Parks").Select(a => a.Name),
            doc.Layers.Where(l => l.ParentLayerId == doc.Layers[parent].Id).Select(l => l.Name));
    }

    [Fact]
    public void An_exported_profile_reads_back_as_the_import_and_the_bundle_handler_read_it()
    {
        // The export command runs against the current context, so this one is made current and
        // cleared at the end.
        UmiContext.Current = Open();
        new UmiExportAmenitiesProfile();
        var path = Path.Combine(dir, "city.uap");
        // A non-default weight shows that the export writes the profile as it now stands.
        profile.Amenities[0].GlobalWeight = 7;

        RhinoApp.RunScript($"UmiExportAmenitiesProfile \"{path}\"", false);
        var imported = JsonConvert.DeserializeObject<AmenitiesProfile>(File.ReadAllText(path));
        var handler = new AmenitiesProfileHandler();
        var stream = new MemoryStream();
        handler.Serialize(imported, stream);
        // A new stream over the bytes starts reading at position 0; the written stream is left at
        // its end.
        var bundled = handler.Deserialize(new MemoryStream(stream.ToArray()));

        Assert.Equal(JsonConvert.SerializeObject(profile), JsonConvert.SerializeObject(imported));
        Assert.Equal(JsonConvert.SerializeObject(profile), JsonConvert.SerializeObject(bundled));
        Assert.Equal("amenities-profile.uap", handler.FilenameInBundle);
        UmiContext.Current = null;
    }

    [Fact]
    public void Report_text_lists_scores_found_amenities_penalties_and_tab_separated_rows()
    {
        var text = UmiShowMobilityReport.BuildReportString(new UmiShowMobilityReport.ReportData
        {
            Identifier = "Tower",
            Walkability = 73,
            BlockLengthPenalty = 5,
            IntersectionDensityPenalty = 4,
            Amenities = new[] { new UmiShowMobilityReport.ReportData.AmenityData { Name = "Coffee", Found = 1.5, Required = 2, PointsDeducted = 6.9 } },
            WalkabilityExcelData = new[] { new UmiShowMobilityReport.ReportData.ExcelData { Name = "Coffee", CategoryScore = 1.234, CategoryMax = 2 } },
        });

        // No bikeability score is given, so the text has no Bikeability section.
        Assert.StartsWith("Mobility report for building Tower\n\nWalkability: 73/100\n", text);
        Assert.DoesNotContain("Bikeability", text);
        // A Found of 1.5 is printed as 1 and 6.9 deducted points as 6.
        Assert.Contains("Coffee: 1/2 found (6 points deducted)\n", text);
        Assert.Contains("5 point(s) deducted for too-long blocks\n4 point(s) deducted for too-sparse intersections\n", text);
        // Line endings are normalized, so the check holds whether the text uses \r\n or \n.
        Assert.EndsWith("Excel data:\nCoffee\t1.23\t2\nBlock length penalty\t5\t\nIntersection density penalty\t4\t\n", text.Replace("\r\n", "\n"));
    }

    [Fact]
    public void Show_and_hide_mobility_network_switch_the_display_conduit()
    {
        new UmiShowMobilityNetwork();
        new UmiHideMobilityNetwork();

        RhinoApp.RunScript("UmiShowMobilityNetwork", false);
        Assert.True(MobilityDisplayConduit.Instance.Enabled);
        RhinoApp.RunScript("UmiHideMobilityNetwork", false);
        Assert.False(MobilityDisplayConduit.Instance.Enabled);
    }

    [Fact]
    public void Summary_destinations_are_written_with_the_project_and_read_back_as_geojson()
    {
        var context = Open();
        // The sink stands at (8, 9) with a height of 3.
        var sinks = new Dictionary<Amenity, IList<TripSink>> { [Named("Books")] = new[] { new TripSink { Location = new Point3d(8, 9, 3) } } };

        new SummaryProvider().SaveDestinations(context, sinks);
        // A second provider loads from the project, so the feature read back comes from the
        // written file, not from memory.
        var provider = new SummaryProvider();
        provider.LoadNewProject(context);
        var feature = ((AmenityFeatureCollection)provider.ProjectData(context)).features.Single();

        // The GeoJSON coordinates keep x and y only, and the height of 3 is dropped.
        Assert.Equal("Books 8 9", $"{feature.AmenityType} {string.Join(" ", feature.geometry.coordinates)}");
        Assert.Contains("\"properties\":{\"amenityType\":\"Books\"}", File.ReadAllText(Path.Combine(dir, SummaryProvider.DestinationSetFilename)));
    }

    [Fact]
    public void Distances_follow_the_streets_and_sinks_on_a_separate_street_are_unreachable()
    {
        // Two joined streets form an L, and the street from 300 to 400 touches neither.
        var n = Network(L(0, 0, 100, 0), L(100, 0, 100, 100), L(300, 0, 400, 0));
        var start = new Point3d(0, 10, 0);
        var sinks = new[] { new Point3d(110, 100, 0), new Point3d(100, 50, 0), new Point3d(320, 5, 0), new Point3d(380, 5, 0) }
            .Select(p => new TripSink { Location = p }).ToArray();
        n.AddDeparturePoint(start);
        foreach (var s in sinks) n.AddDestination(s.Location);

        // The start (0, 10) meets the street at (0, 0). (110, 100) maps to the corner end: 100 +
        // 100 = 200. (100, 50) gives 100 + 50 = 150. Both sinks near the separate street are
        // unreachable.
        Assert.Equal(new[] { 200, 150, double.PositiveInfinity, double.PositiveInfinity }, n.Distances(start, sinks).Select(d => Math.Round(d, 6)));
        // (50, 50) was never added as a departure point. ToArray forces the enumeration, so a
        // lazily raised exception still occurs inside the lambda.
        Assert.Throws<ArgumentException>(() => n.Distances(new Point3d(50, 50, 0), sinks).ToArray());
    }

    [Fact]
    public void Block_length_and_intersection_density_penalties_step_with_the_neighbourhood()
    {
        var cross = Network(L(0, 0, 1000, 0), L(500, -500, 500, 500));
        // Eight horizontal and eight vertical streets, 100 apart, spanning 0 to 700 in each
        // direction.
        var grid = Network(Enumerable.Range(0, 8).SelectMany(i => new[] { L(0, i * 100, 700, i * 100), L(i * 100, 0, i * 100, 700) }).ToArray());
        cross.BuildGraphIfNeeded();
        grid.BuildGraphIfNeeded();
        var atCross = new DepartureBuilding(Building(500, 0), new Point3d(500, 0, 5));
        var inGrid = new DepartureBuilding(Building(350, 350), new Point3d(350, 350, 5));

        // Beside the single crossing of two long streets, both penalties are 0.05.
        Assert.Equal((0.05, 0.05), (Simulation.CalculateBlockLengthPenalty(atCross, 1608, cross), Simulation.CalculateIntersectionDensityPenalty(atCross, 1608, cross)));
        // Inside the grid there is no block length penalty, and the intersection density penalty
        // is 0.04.
        Assert.Equal((0, 0.04), (Simulation.CalculateBlockLengthPenalty(inGrid, 1608, grid), Simulation.CalculateIntersectionDensityPenalty(inGrid, 1608, grid)));
    }

    [Fact]
    public void Category_scores_weight_each_destination_clamp_to_1_and_reach_0_beyond_the_range()
    {
        var b = new DepartureBuilding(Building(0, 0), Point3d.Origin);
        b.SetAmenities(profile.Amenities);
        // Only Coffee's first destination is brought to distance 0; every other destination keeps
        // its initial distance.
        b.Destinations[Named("Coffee")][0].Distance = 0;
        var scores = b.GetCategoryScores(profile.Walkability);

        Assert.True(profile.Walkability(0) > 1);
        // Walkability(0) exceeds 1 but counts as 1, giving 5·1/8·2 = 1.25; the second coffee
        // destination adds 0.
        Assert.Equal(1.25, scores[Named("Coffee")], 9);
        // The other categories add nothing, so the overall score is 1.25 / 15.
        Assert.Equal(1.25 / 15, DepartureBuilding.GetOverallScore(scores), 9);
        Assert.Equal((0d, 0d), (profile.Walkability(2500), profile.Bikeability(2500)));
        // Equal minimum and maximum distances make the profile throw InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => new AmenitiesProfile { MinDistanceInMeters = 1, MaxDistanceInMeters = 1 }.Walkability(5));
    }
}

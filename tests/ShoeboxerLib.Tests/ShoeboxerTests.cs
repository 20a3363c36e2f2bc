/*
 * Checks the shoeboxing pipeline end to end on two 20 by 10 and 10 by 10 blocks: cutting floors
 * into perimeter and core zones, finding shared walls, clustering envelope radiation, building
 * thermal models and adding up their results. Jobs that need Radiance or EnergyPlus output read
 * files the tests write themselves. The helpers must run in order: City builds the network and
 * sets the project folder, Radiation clusters sensors and computes shoebox weights, and Models
 * builds the thermal models from that clustering. Each test gets its own temporary folder.
 */
using ArchsimLib;
using Rhino.Geometry;
using ShoeboxerLib;
using ShoeboxerLib.Extensions;
using Xunit;

namespace ShoeboxerLib.Tests;

// The Radiance tools and EnergyPlus are outside programs: where a job reads their output, the test writes the file
// they would write.
public class ShoeboxerTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder, and Dispose
    /// deletes it with everything inside.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sbx-" + Guid.NewGuid().ToString("N"))).FullName;
    string Project => Path.Combine(dir, "x");

    public void Dispose() => Directory.Delete(dir, true);

    static Brep Box(double x0, double y0, double x1, double y1, double z) => Brep.CreateFromBox(new BoundingBox(new Point3d(x0, y0, 0), new Point3d(x1, y1, z)));

    /// <summary>
    /// With these values an 8 high box gives two storeys, a 3 wide perimeter ring and facade
    /// sensors every 2 along each wall.
    /// </summary>
    static BuilderSettingsContainer Settings() => new() { PerimeterOffset = 3, FloorToFloorDistance = 4, FacadeSegmentLength = 2, HorizontalShadingDiv = 6, VerticalShadingDiv = 4 };

    // Block A (20 x 10) and block B (10 x 10), 8 high, share the wall x = 20; a tower stands 20 south of A.
    CityModel City(BuilderSettingsContainer s)
    {
        var group = Guid.NewGuid().ToString();
        var a = new Building(Box(0, 0, 20, 10, 8), "A", group, 0, "a", s);
        var b = new Building(Box(20, 0, 30, 10, 8), "B", group, 1, "b", s);
        // The scene holds both envelopes and the tower, so the tower can shade the south faces.
        var scene = new[] { a.EnvBrep, b.EnvBrep, Box(0, -30, 10, -20, 30) }.CreateScene();
        // No blockages are passed; B's envelope alone makes the wall x = 20 shared.
        var city = SB_MakeNetwork.Run(new List<Building> { a, b }, new List<Brep>(), scene, LibraryDefaults.loadDefualtLibrary(), () => { });
        // This is set after the network is built, so every later job writes under dir/x/p.
        city.setCont = new SolverSettingsContainer { ProjectDirectory = Project, ProjectName = "p" };
        return city;
    }

    // rtrace's result: one "r g b" line per envelope sensor, here growing with x.
    void Radiation(CityModel city)
    {
        // The written values equal each sensor's x, so sensors with nearby x read alike and get
        // clustered together.
        File.WriteAllLines(Project + "\\p\\p.dat", city.AllBldgs.SelectMany(b => b.EnvelopeFaceSensors).Select(v => $"{v.pt.X} {v.pt.X} {v.pt.X}"));
        var rc = new SB_RadCluster(city, false);
        // The steps run in a fixed order: load the radiation results, cluster them, then weigh the
        // shoeboxes, since each step reads what the one before produced.
        rc.GenCumSkyLoadAllInOne(new Progress<int>(), true);
        rc.Cluster(_ => { }, default, true);
        rc.shoeboxWeights();
    }

    List<ThermalModel> Models(CityModel city)
    {
        // This fills the group's ThermalModels list, writing an IDF for each model into its launch
        // folder.
        new SB_SolverShared2(city, false, null).buildTModelsAndShoeboxesForOutput(true);
        return city.BuildingGroups[0].ThermalModels;
    }

    static IEnumerable<Sensor> Sensors(Building b) => b.Floors.SelectMany(f => f.Sensors);

    [Fact]
    public void Building_CutsFloorsIntoPerimeterAndCore_WithSensorsAlongTheFacades()
    {
        var b = new Building(Box(0, 0, 20, 10, 8), "A", "g", 0, "a", Settings());
        b.BuildFacadeSensors(default);

        // 8 high at 4 per floor gives 2 floors.
        Assert.Equal(2, b.Floors.Count);
        // Each floor is 20 x 10 = 200; the core is (20 - 2*3) by (10 - 2*3) = 14 x 4 = 56, so the
        // perimeter is 144 per floor, 288 in all.
        Assert.Equal(2 * (200 - 14 * 4), b.geoProperties.PerimeterArea, 6);
        Assert.Equal(2 * 14 * 4, b.geoProperties.CoreArea, 6);
        var s = b.Floors[0].Sensors;
        s.ForEach(x => x.setOrientation());
        // At a segment length of 2, the 20 long north and south walls get 10 sensors each and the
        // 10 long east and west walls get 5 each.
        Assert.Equal(new[] { 10, 5, 10, 5 }, new[] { Orientation.North, Orientation.East, Orientation.South, Orientation.West }.Select(o => s.Count(x => x.Orient == o)));
        Assert.All(s, x => Assert.Equal(0.85, x.node.Z, 6));
        // Lower than one storey: one floor of its own height.
        var low = new Building(Box(0, 0, 20, 10, 3), "L", "g", 0, "l", Settings());
        // A 3 high box is below the 4 floor-to-floor distance, so its single floor is 3 high.
        Assert.Equal(3, low.geoProperties.Floor2FloorDistanceReal);
    }

    [Fact]
    public void Network_MakesSharedWallsAdiabatic_AndGroupsTheBuildings()
    {
        var city = City(Settings());
        var a = city.AllBldgs[0];

        Assert.Equal("Group0", Assert.Single(city.BuildingGroups).groupID);
        // The shared wall is 10 long and 8 high, giving 80.
        Assert.Equal(80, a.geoProperties.AdiabaticArea, 6);
        // The perimeter 60 times 8 is 480; minus the adiabatic 80 this leaves 400.
        Assert.Equal(400, a.geoProperties.FacadeArea, 6);
        Assert.Equal(200, a.geoProperties.BaseArea, 6);
        Assert.DoesNotContain(Sensors(a), s => s.node.X > 20);
        // Envelope sensors facing +x would look into B, so none may remain.
        Assert.DoesNotContain(a.EnvelopeFaceSensors, v => v.n.X > 0.5);
    }

    [Fact]
    public void Network_MakesAWallTouchingABlockageAdiabatic()
    {
        var a = new Building(Box(0, 0, 20, 10, 8), "A", "g", 0, "a", Settings());
        // The neighbour is passed as a blockage and is not in the scene, yet it still makes the
        // touching wall adiabatic.
        SB_MakeNetwork.Run(new List<Building> { a }, new List<Brep> { Box(20, 0, 30, 10, 8) }, new[] { a.EnvBrep }.CreateScene(), LibraryDefaults.loadDefualtLibrary(), () => { });

        Assert.Equal(80, a.geoProperties.AdiabaticArea, 6);
    }

    [Fact]
    public void Radiation_IsClusteredPerOrientation_AndTheShoeboxesWeighedByArea()
    {
        var s = Settings();
        // With this sampling rate the south sensors split into two clusters, as the five reference
        // sensors below show.
        s.SamplingRateS = 2;
        var city = City(s);
        Radiation(city);
        var refs = city.BuildingGroups[0].refSensors;

        Assert.Equal(new[] { Orientation.North, Orientation.East, Orientation.South, Orientation.South, Orientation.West }, refs.Select(r => r.Orient).ToArray());
        Assert.Equal(Enumerable.Range(0, 5), refs.Select(r => r.CLUSTERID));
        var south = city.AllBldgs.SelectMany(Sensors).Where(x => x.Orient == Orientation.South).GroupBy(x => x.CLUSTERID).OrderBy(c => c.Min(x => x.node.X)).ToList();
        // Radiation grows with x, so the two south clusters cover separate x ranges.
        Assert.True(south[0].Max(x => x.node.X) < south[1].Min(x => x.node.X));
        var a = city.AllBldgs[0];
        // The weights add up to A's perimeter area of 288.
        Assert.Equal(288, a.shoeboxAreaWeights.Values.Sum(), 6);
        // The perimeter area is shared out by exposed facade length: north is 20 of the exposed 50
        // (60 minus the shared 10).
        Assert.Equal(20 * 288 / 50.0, a.shoeboxAreaWeights[0], 6);
        // B is 10 x 10 over 2 floors with a 4 x 4 core on each, so 200 - 32 = 168.
        Assert.Equal(200 - 2 * 16, city.AllBldgs[1].shoeboxAreaWeights.Values.Sum(), 6);
    }

    [Fact]
    public void ThermalModels_OnePerReferenceSensorAndRatio_WithTheirIdf()
    {
        var s = Settings();
        // The two north ratios give two north models; the other orientations use 50.
        s.WWRARR_N = new[] { 0.29, 0.6 };
        s.CoreSettings.Materials.RoofConstruction = "Default Slab";
        var city = City(s);
        Radiation(city);
        var tms = Models(city);

        Assert.Equal(new[] { "29", "60", "50", "50", "50" }, tms.Select(t => t.tag));
        // The windows cover 0.29 of a 3 by 4 face.
        Assert.Equal(0.29 * 3 * 4, tms[0].Zones[0].faces.SelectMany(f => f.Windows).Sum(w => AreaMassProperties.Compute(w.Face).Area), 6);
        string Idf(ThermalModel t) => File.ReadAllText(Path.Combine(t.settings.LaunchSettings.WORKDIR, t.settings.LaunchSettings.PROJNAME + ".idf"));
        var north = Idf(tms[0]);
        Assert.Matches(@"Wall,\s+Default Partition,\s+Perim,\s+Surface,\s+Core:f\d", north);
        // The roof construction setting applies to the core roof, while the perimeter roof keeps
        // Default Roof.
        Assert.Matches(@"Roof,\s+Default Slab,\s+Core,", north);
        Assert.Matches(@"Roof,\s+Default Roof,\s+Perim,", north);
        Assert.Contains("FenestrationSurface:Detailed", north);
        Assert.DoesNotContain("Shading:Building:Detailed", north);
        // The north model has no shading block, but SAMPLE2 does.
        Assert.Contains("Shading:Building:Detailed", Idf(tms.Single(t => t.settings.LaunchSettings.PROJNAME == "SAMPLE2")));
    }

    [Fact]
    public void Results_AddUpTheBuildingsShoeboxes_EachWeighedByItsClusterArea()
    {
        var s = Settings();
        s.WWRARR_N = new[] { 0.3, 0.6 };
        var city = City(s);
        Radiation(city);
        foreach (var tm in Models(city))
        {
            // EnergyPlus's output: SAMPLE<i> reports i + 1 for its perimeter.
            var run = tm.settings.LaunchSettings;
            // Report code 7 is declared for PERIM in the dictionary, then one data line carries
            // the value i + 1.
            File.WriteAllText(Path.Combine(run.WORKDIR, run.PROJNAME + ".eso"),
                $"Program Version,EnergyPlus\n7,1,PERIM,Zone Operative Temperature [C] !Monthly\nEnd of Data Dictionary\n7,{int.Parse(run.PROJNAME.Substring(6)) + 1}\nEnd of Data\n");
        }
        var a = city.AllBldgs[0];

        var res = SB_Results.cookBuildingSimpleOri(a, city.BuildingGroups[0], new ZoneResSelectorSettings { zoneIDs = new List<string> { "Perim" } });

        // Weights are keyed by sample index, so the expected value is the sum of weight times
        // (index + 1).
        Assert.Equal(a.shoeboxAreaWeights.Sum(w => w.Value * (w.Key + 1)), res["Zone Operative Temperature"].Single(), 6);
    }

    [Fact]
    public void RadiancePrep_WritesSceneAndPoints_AndTheBatchFilesTheirRunsNeed()
    {
        var city = City(Settings());
        Directory.CreateDirectory(Path.Combine(Project, "p"));
        var epw = Path.Combine(dir, "w.epw");
        File.WriteAllText(epw, "LOCATION,Boston,MA,USA,TMY3,725090,42.37,-71.02,-5.0,6.0\n");

        new SB_RadCluster(city, false).RadiancePrepAllInOne();
        GenCumSky.writeGenCumSkySceneBat(Project + "\\p", "p", "\"" + epw + "\"", @"C:\umi\Radiance", @"C:\umi\Daysim", "\"lib.rad\"");
        GenCumSky.writeAllBat(Project, "p", "-I -h", @"C:\umi\Radiance", @"C:\umi\Daysim\bin_windows");

        var pts = File.ReadAllLines(Path.Combine(Project, "p", "p.pts"));
        // The points file has one line per envelope sensor of every building.
        Assert.Equal(city.AllBldgs.Sum(b => b.EnvelopeFaceSensors.Count), pts.Length);
        var v = city.AllBldgs[0].EnvelopeFaceSensors[0];
        // Each line holds the sensor point shifted by its offset, then its normal, written with
        // invariant formatting.
        Assert.Equal(FormattableString.Invariant($"{v.pt.X + v.offset.X} {v.pt.Y + v.offset.Y} {v.pt.Z + v.offset.Z} {v.n.X} {v.n.Y} {v.n.Z}"), pts[0]);
        var scene = File.ReadAllText(Project + "/p\\GenCumSkyScene.rad");
        // The scene file has one polygon per scene mesh face.
        Assert.Equal(city.sceneMesh.Faces.Count, scene.Split(new[] { " polygon " }, StringSplitOptions.None).Length - 1);
        // From the EPW header, latitude 42.37 is kept, longitude -71.02 is written as 71.02, and
        // time zone -5 becomes meridian 75 (5 x 15).
        Assert.Contains("gencumulativesky +s1 -a 42.37 -o 71.02 -m 75 ", File.ReadAllText(Project + "\\p\\GenCumSky.bat"));
        // rtrace reads p.pts and writes p.dat, the same file Radiation writes in place of a real
        // run.
        Assert.Contains("\nrtrace -I -h p.oct < p.pts > p.dat", File.ReadAllText(Path.Combine(Project, "p", "p.bat")));
    }

    [Fact]
    public void CityBatch_LoadsInNaturalOrder()
    {
        // The folders are made in the order 10, 9, 1; a plain string sort would give 1, 10, 9.
        foreach (var n in new[] { "10", "9", "1" })
        {
            Directory.CreateDirectory(Path.Combine(dir, "run" + n));
            File.WriteAllText(Path.Combine(dir, "run" + n, "c.citx"), new serializableCityModel { setCont = new SolverSettingsContainer { ProjectName = n } }.toJSON());
        }

        Assert.Equal(new[] { "1", "9", "10" }, serializableCityModel.LoadBatchfromWorkingDir(dir).Select(c => c.setCont.ProjectName));
    }
}

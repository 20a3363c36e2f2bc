using ArchsimLib;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Shoeboxer;
using ShoeboxerLib;
using Xunit;

/// <summary>
/// Each component runs as the host runs it, on one canvas: inputs set by nickname, ComputeData, outputs and messages read
/// back. Blocks A (20 x 10) and B (10 x 10), 8 high, share the wall x = 20; a tower T stands 20 south of A.
/// RunEnv's and the Solver's runs go through the stand-ins; elsewhere, where a job reads what Radiance or EnergyPlus
/// writes, the test writes that file.
/// </summary>
public class ComponentTests : IDisposable
{
    /// <summary>
    /// A folder per test instance, named with a GUID so concurrent or leftover runs never collide.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sb-" + Guid.NewGuid().ToString("N"))).FullName;
    /// <summary>
    /// Every component Solve runs is added to this one canvas.
    /// </summary>
    readonly GH_Document canvas = new();
    // The components join Dir and Name with '\', which names files here: Dir\p\p.dat is the file "d\p\p.dat" in dir.
    string Dir => dir + "/d";
    /// <summary>
    /// Field initialisers run per test instance, so each test adds its own three boxes to the
    /// active document; Box is static because a field initialiser cannot call instance members. A
    /// spans x 0 to 20 and B x 20 to 30, touching along x = 20.
    /// </summary>
    readonly Guid a = Box("A", 0, 0, 20, 10, 8), b = Box("B", 20, 0, 30, 10, 8), t = Box("T", 0, -30, 10, -20, 30);

    /// <summary>
    /// Captured before Tools changes them, so Dispose can put them back.
    /// </summary>
    readonly string cwd = Environment.CurrentDirectory, path = Environment.GetEnvironmentVariable("PATH");

    public void Dispose()
    {
        Environment.CurrentDirectory = cwd;
        Environment.SetEnvironmentVariable("PATH", path);
        Directory.Delete(dir, true);
    }

    /// <summary>The Radiance and EnergyPlus stand-ins, laid out by stubs/install-tools where the code starts them; a weather file.</summary>
    string Tools()
    {
        // Install makes dir the working directory and puts dir/bin first on PATH for the rest of
        // the test.
        StandInTools.Install(dir);
        var lines = new List<string> { "LOCATION,Testville,MA,USA,test,000000,42.4,-71.0,-5.0,10.0" };
        lines.AddRange(Enumerable.Repeat("HEADER", 7));
        // One line per hour of 2001, 8760 in all; EPW hours count 1 to 24, hence h.Hour + 1.
        for (var h = new DateTime(2001, 1, 1); h.Year == 2001; h = h.AddHours(1))
        {
            // The sun factor is positive from 6 to 18 h and peaks at 1 at noon; the temperature
            // runs from -2 near day 20 to 22 half a year later.
            double sun = Math.Max(0, Math.Sin(Math.PI * (h.Hour - 6) / 12)), temp = 10 - 12 * Math.Cos(2 * Math.PI * (h.DayOfYear - 20) / 365);
            lines.Add(FormattableString.Invariant($"2001,{h.Month},{h.Day},{h.Hour + 1},0,?,{temp:0.0},0,0,0,0,0,0,{600 * sun:0},{500 * sun:0},{100 * sun:0},0,0,0,0,0,3"));
        }
        File.WriteAllLines(dir + "/w.epw", lines);
        return dir + "/w.epw";
    }

    T Solve<T>(T c, params (string Name, object Value)[] inputs) where T : GH_Component
    {
        canvas.AddObject(c);
        foreach (var (name, value) in inputs)
            c.Params.Input.Single(x => x.NickName == name).SetPersistentData(value as object[] ?? new[] { value });
        c.ComputeData();
        return c;
    }

    static GH_Structure<IGH_Goo> Out(GH_Component c, int output) => c.Params.Output[output].VolatileData;
    static IGH_Goo[] Items(GH_Component c, int output) => Out(c, output).Branches.SelectMany(b => b).ToArray();
    /// <summary>
    /// Unwraps the first item of the first branch; this throws if the output is empty or holds
    /// another type.
    /// </summary>
    static T Item<T>(GH_Component c, int output) => (T)Out(c, output).Branches[0][0].ScriptVariable();
    /// <summary>
    /// Paths print as "{0} {1}", one per branch.
    /// </summary>
    static string Paths(GH_Component c, int output) => string.Join(" ", Out(c, output).Paths);

    static Guid Box(string name, double x0, double y0, double x1, double y1, double z) =>
        RhinoDoc.ActiveDoc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x0, y0, 0), new Point3d(x1, y1, z))), new ObjectAttributes { Name = name });

    string Settings(params double[] wwr)
    {
        // Off 3, F2f 4 and Fdist 2 come back below as perimeter offset, floor-to-floor distance
        // and facade segment length.
        var json = Item<string>(Solve(new SB_BuildingSettings(), ("Off", 3.0), ("F2f", 4.0), ("Fdist", 2.0), ("Wwr", 0.5), ("Perim", ""), ("Core", ""), ("Win", "")), 0);
        if (wwr.Length == 0) return json;
        var s = BuilderSettingsContainer.fromJSON(json);
        // Every orientation gets the same list of ratios, so Settings(0.3, 0.6) gives each shoebox
        // two ratios to run.
        s.WWRARR_N = s.WWRARR_E = s.WWRARR_S = s.WWRARR_W = wwr;
        return s.toJSON();
    }

    SB_Builder Group(string settings) => Solve(new SB_Builder(), ("GEO", new object[] { a, b }), ("SET", settings), ("Name", "g"));

    /// <summary>
    /// T goes in as the context block, shading the buildings without being one of them.
    /// </summary>
    SB_UrbanNetworker Network(string settings) => Solve(new SB_UrbanNetworker(), ("Bldg", Items(Group(settings), 0)), ("Blk", t));

    /// <summary>RunEnv reusing rtrace's result file: one "r g b" line per envelope sensor, here growing with x.</summary>
    SB_RunEnvelope Radiation(params double[] wwr)
    {
        var city = Item<CityModel>(Network(Settings(wwr)), 0);
        // Each line repeats the sensor's x coordinate as r, g and b, so radValue equals x.
        File.WriteAllLines(Dir + "\\p\\p.dat", city.AllBldgs.SelectMany(b => b.EnvelopeFaceSensors).Select(v => $"{v.pt.X} {v.pt.X} {v.pt.X}"));
        // With Run false, RunEnv reads the file above instead of starting Radiance.
        return Solve(new SB_RunEnvelope(), ("C", city), ("Name", "p"), ("Dir", Dir), ("Epw", dir + "/w.epw"), ("Run", false));
    }

    CityModel Simulated(params double[] wwr)
    {
        var city = Item<CityModel>(Solve(new SB_Solver(), ("City", Item<CityModel>(Radiation(wwr), 0)), ("Run", false)), 0);
        foreach (var tm in city.BuildingGroups[0].ThermalModels)
        {
            // EnergyPlus's output: SAMPLE<i> reports i + 1 for each zone, in two months.
            var run = tm.settings.LaunchSettings;
            // Substring(6) drops the six letters before the index: PROJNAME "SAMPLE3" gives v = 4.
            var v = int.Parse(run.PROJNAME.Substring(6)) + 1;
            // Report ids 7 and 8 are defined in the dictionary, then each written twice, once per
            // month.
            File.WriteAllText(Path.Combine(run.WORKDIR, run.PROJNAME + ".eso"),
                $"Program Version,EnergyPlus\n7,1,PERIM,Zone Operative Temperature [C] !Monthly\n8,1,CORE,Zone Operative Temperature [C] !Monthly\nEnd of Data Dictionary\n7,{v}\n8,{v}\n7,{v}\n8,{v}\nEnd of Data\n");
        }
        return city;
    }

    [Fact]
    public void BuildingSettings_GiveEveryOrientationTheRatioAndSampling()
    {
        var s = BuilderSettingsContainer.fromJSON(Settings());

        Assert.Equal(new[] { 3, 4, 2, 6.0 }, new[] { s.PerimeterOffset, s.FloorToFloorDistance, s.FacadeSegmentLength, s.RoomWidth });
        Assert.All(new[] { s.WWRARR_N, s.WWRARR_E, s.WWRARR_S, s.WWRARR_W }, w => Assert.Equal(new[] { 0.5 }, w));
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { s.SamplingRateN, s.SamplingRateE, s.SamplingRateS, s.SamplingRateW });
    }

    [Fact]
    public void GroupBuildings_NamesEachBuildingAfterItsRhinoObject_WithTheSettingsGiven()
    {
        var c = Group(Settings());
        var b = Items(c, 0).Select(g => (Building)g.ScriptVariable()).ToList();

        Assert.Equal(new[] { "A", "B" }, b.Select(x => x.Name));
        // 8 m of height at 4 m floor to floor gives 2 floors per building.
        Assert.All(b, x => Assert.Equal(2, x.Floors.Count));
        Assert.Equal(3, BuilderSettingsContainer.fromJSON(Item<string>(c, 1)).PerimeterOffset);
    }

    [Fact]
    public void GroupBuildings_KeepTheirSettingsInTheSavedDefinition_AndAnEmptyEntryLeavesThemAlone()
    {
        var saved = new GH_Chunk();
        Group(Settings(0.3)).Write(saved);
        var empty = new GH_Chunk();
        empty.SetString("settings", "");

        var restored = new SB_Builder();
        restored.Read(saved);
        // Reading a chunk whose settings string is empty after the saved one must leave the 0.3
        // ratio in place.
        restored.Read(empty);

        // The restored component is solved with a geometry input only, so its settings output can
        // come only from the chunk it read.
        Assert.Equal(new[] { 0.3 }, BuilderSettingsContainer.fromJSON(Item<string>(Solve(restored, ("GEO", Box("C", 0, 0, 5, 5, 4))), 1)).WWRARR_S);
    }

    [Fact]
    public void UrbanModel_JoinsTheSharedWall_AndSharesTheBuildersLibrary()
    {
        var builder = Group(Settings());
        var c = Solve(new SB_UrbanNetworker(), ("Bldg", Items(builder, 0)));
        var city = Item<CityModel>(c, 0);

        Assert.Equal("g", Assert.Single(city.BuildingGroups).groupID);
        // The shared wall x = 20 is 10 long and 8 high: 80 m2.
        Assert.Equal(80, city.AllBldgs[0].geoProperties.AdiabaticArea, 6);
        // Assert.Same requires the very library instance, not an equal copy.
        Assert.Same(builder.Library, Item<Library>(c, 2));
    }

    [Fact]
    public void InspectBuildings_BranchesFloorsByBuilding()
    {
        var c = Solve(new SB_InspectBuilding(), ("Bldg", Items(Group(Settings()), 0)));

        Assert.Equal("{0} {1}", Paths(c, 0));
        Assert.Equal("{0} {1}", Paths(c, 1));
        // Building A's branch holds its two floors.
        Assert.Equal(2, Out(c, 1).Branches[0].Count);
    }

    [Fact]
    public void RunEnv_ReusesTheRadianceResults_AndClustersTheSensors()
    {
        var c = Radiation();
        var city = Item<CityModel>(c, 0);

        Assert.Equal(city.AllBldgs.Sum(b => b.EnvelopeFaceSensors.Count), Items(c, 1).Length);
        Assert.Equal(4, city.BuildingGroups[0].refSensors.Length);
        // The shoebox area weights of a building add up to its perimeter area.
        Assert.Equal(city.AllBldgs[0].geoProperties.PerimeterArea, city.AllBldgs[0].shoeboxAreaWeights.Values.Sum(), 6);
    }

    [Fact]
    public void RunEnv_RunsRadiance_ThenClustersTheSensors()
    {
        var epw = Tools();
        var c = Solve(new SB_RunEnvelope(), ("C", Item<CityModel>(Network(Settings()), 0)), ("Name", "p"), ("Dir", Dir), ("Epw", epw), ("Run", true));
        var city = Item<CityModel>(c, 0);
        var a = city.AllBldgs[0].EnvelopeFaceSensors;

        Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        Assert.True(a.Where(v => v.n.Y < -0.5).Average(v => v.radValue) > a.Where(v => v.n.Y > 0.5).Average(v => v.radValue));
        Assert.Equal(4, city.BuildingGroups[0].refSensors.Length);
        Assert.Equal(city.AllBldgs[0].geoProperties.PerimeterArea, city.AllBldgs[0].shoeboxAreaWeights.Values.Sum(), 6);
    }

    [Fact]
    public void InspectClusters_GivesEachFloorSensorItsCluster()
    {
        var city = Item<CityModel>(Radiation(), 0);
        var c = Solve(new SB_InspectClusters(), ("C", city));

        Assert.Equal(city.BuildingGroups[0].refSensors.Select(s => s.node), Out(c, 0).Branches[0].Select(g => (Point3d)g.ScriptVariable()));
        Assert.Equal(city.AllBldgs.SelectMany(b => b.Floors).Sum(f => f.Sensors.Count), Items(c, 2).Length);
        // Each floor sensor is given one of the four clusters, and every cluster is used.
        Assert.Equal(new[] { 0, 1, 2, 3 }, Items(c, 2).Select(g => (int)g.ScriptVariable()).Distinct().OrderBy(i => i));
    }

    [Fact]
    public void AnalyzeMesh_ColoursTheEnvelope_AndItsFileFeedsRunEnv()
    {
        var city = Item<CityModel>(Radiation(), 0);
        var c = Solve(new SB_InspectMesh(), ("C", city));
        var s = city.AllBldgs[0];

        Assert.Equal(s.EnvelopeFaceSensors.Select(v => v.radValue), Out(c, 1).Branches[0].Select(g => (double)g.ScriptVariable()));
        Assert.Equal(s.EnvMeshFaces.Vertices.Count, s.EnvMeshFaces.VertexColors.Count);
        var again = Item<CityModel>(Solve(new SB_RunEnvelope(), ("C", Item<CityModel>(Network(Settings()), 0)), ("Name", "p"), ("Dir", Dir), ("Epw", "w.epw"),
            ("Run", false), ("ExM", Dir + "/p.meshx")), 0);
        // RunEnv given the mesh file with ExM reproduces the radiation values without reading the
        // .dat again.
        Assert.Equal(s.EnvelopeFaceSensors.Select(v => v.radValue), again.AllBldgs[0].EnvelopeFaceSensors.Select(v => v.radValue));
        Assert.Equal(4, again.BuildingGroups[0].refSensors.Length);
    }

    [Fact]
    public void Solver_WritesTheShoeboxIdfsAndTheCity_EachShoeboxUnderItsOwnRatio()
    {
        // Two window ratios: models are tagged "30" or "60", chosen by path index 1, and path
        // index 2 indexes the models list.
        var c = Solve(new SB_Solver(), ("City", Item<CityModel>(Radiation(0.3, 0.6), 0)), ("Run", false));
        var models = Items(c, 2).Select(g => (ThermalModel)g.ScriptVariable()).ToList();

        Assert.Equal(8, models.Count);
        Assert.All(models, m => Assert.True(File.Exists($"{m.settings.LaunchSettings.WORKDIR}/{m.settings.LaunchSettings.PROJNAME}.idf")));
        Assert.Equal(2 * 4 * 2, Out(c, 1).PathCount);
        Assert.All(Out(c, 1).Paths, p => Assert.Equal(p.Indices[1] == 0 ? "30" : "60", models[p.Indices[2]].tag));
        // The Solver leaves one city file in dir.
        Assert.Single(serializableCityModel.LoadBatchfromWorkingDir(dir));
    }

    [Fact]
    public void Solver_RunsEnergyPlusOnEveryShoebox()
    {
        var epw = Tools();
        var city = Item<CityModel>(Radiation(), 0);
        // Points the city at the weather file Tools wrote, in place of the one RunEnv was given.
        city.setCont.WeatherFilePath = epw;
        var c = Solve(new SB_Solver(), ("City", city), ("Run", true), ("Set", "{\"OutputResolution\":\"Monthly\"}"));

        Assert.All(Items(c, 2).Select(g => ((ThermalModel)g.ScriptVariable()).settings.LaunchSettings), run =>
            Assert.Contains("Zone Ideal Loads Supply Air Total Heating Energy", File.ReadAllText($"{run.WORKDIR}/{run.PROJNAME}.eso")));
    }

    [Fact]
    public void Solver_WithACityNotRunThroughRunEnv_SaysSo()
    {
        // A city taken straight from the networker has no radiation results; the Solver must stop
        // with one error naming RunEnv.
        var c = Solve(new SB_Solver(), ("City", Item<CityModel>(Network(Settings()), 0)), ("Run", false));

        Assert.Contains("RunEnv", Assert.Single(c.RuntimeMessages(GH_RuntimeMessageLevel.Error)));
    }

    [Fact]
    public void LoadResults_AddUpEachBuildingsShoeboxes_WeighedByArea()
    {
        var city = Simulated();
        var c = Solve(new SB_LoadRes(), ("City", city), ("Tog", true));
        var weights = city.AllBldgs[0].shoeboxAreaWeights;

        Assert.Equal("{0;0;0} {0;1;0}", Paths(c, 1));
        Assert.Equal("Zone Operative Temperature", Out(c, 1).Branches[0].Single().ToString());
        // Shoebox i reports i + 1 (see Simulated), so the perimeter part is each area weight times
        // i + 1 and the core part scales the same weights by core area over perimeter area.
        var perim = weights.Sum(w => w.Value * (w.Key + 1));
        var core = weights.Sum(w => w.Value / city.AllBldgs[0].geoProperties.PerimeterArea * city.AllBldgs[0].geoProperties.CoreArea * (w.Key + 1));
        Assert.Equal(perim + core, (double)Out(c, 0).Branches[0][0].ScriptVariable(), 6);
    }

    [Fact]
    public void LoadResultsBatch_ReadsEveryCityFile_WithTheBuildingsGeometryAndArea()
    {
        var city = Simulated();
        var c = Solve(new SB_LoadBatch(), ("Dir", dir), ("Tog", true));
        var g = city.AllBldgs[0].geoProperties;

        Assert.Equal("{0;0;0;0} {0;0;1;0}", Paths(c, 1));
        Assert.Equal(2, Out(c, 0).Branches[0].Count);
        Assert.Equal("{0;0;0} {0;0;1}", Paths(c, 2));
        // The area output is the building's whole floor area, core plus perimeter.
        Assert.Equal(g.CoreArea + g.PerimeterArea, (double)Out(c, 3).Branches[0][0].ScriptVariable(), 6);
    }

    [Fact]
    public void LoadResults2_MergesTheBuildingsOfOneName()
    {
        Simulated();
        var c = Solve(new SB_LoadBatch2(), ("Dir", dir), ("Tog", true));

        // A and B have different names, so nothing merges and each keeps its own branch.
        Assert.Equal("{0;0} {1;0}", Paths(c, 1));
        Assert.Equal("{0;0} {1;0}", Paths(c, 2));
    }
}

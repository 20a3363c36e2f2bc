/*
 * Tests the Grasshopper components that create an Umi database, store, list and read data series,
 * and write and read project bundles. Solve drives a component as the host would: each input found
 * by nickname gets fresh persistent data, ComputeData runs, and the outputs are read from volatile
 * data. Out often flattens those outputs to text for comparison. Each test instance owns a random
 * temporary folder for its database and bundle files, and Dispose deletes it. Object ids come from
 * boxes added to the active Rhino document, and NewDb yields the database goo that is passed
 * between components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Geometry;
using Umi.Core;
using UmiGH;
using UmiGH.Components;
using Xunit;

/// <summary>
/// Each component runs as the host runs it: inputs set by nickname, ComputeData, outputs and messages read back.
/// </summary>
public class ComponentTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder and file names
    /// never collide.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public void Dispose() => Directory.Delete(dir, true);

    static T Solve<T>(T c, params (string Name, object Value)[] inputs) where T : GH_Component
    {
        foreach (var (name, value) in inputs)
        {
            var p = c.Params.Input.Single(x => x.NickName == name);
            // Clearing first stops values from an earlier Solve on the same component from piling
            // up.
            p.PersistentData.Clear();
            // An array of arrays becomes a tree with branch b at path {b}, an object[] becomes one
            // flat list, and any other value, a string included, is wrapped as a single item.
            if (value is object[][] branches)
                for (var b = 0; b < branches.Length; b++) p.PersistentData.AppendRange(branches[b], new GH_Path(b));
            else p.SetPersistentData(value as object[] ?? new[] { value });
        }
        c.ComputeData();
        return c;
    }

    static string Out(GH_Component c, int output)
    {
        var data = c.Params.Output[output].VolatileData;
        // Each path is written followed by its items joined with commas, and branches are
        // separated by spaces; for example, branch {0} holding Cooling and Heating reads
        // "{0}Cooling,Heating".
        return string.Join(" ", data.Paths.Select((p, b) => p + string.Join(",", data.Branches[b])));
    }

    string File(string name, string text = "x")
    {
        var path = Path.Combine(dir, name);
        // The type is fully qualified because this class's File method hides System.IO.File inside
        // it.
        System.IO.File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// The database file is created inside the test folder, and the goo is taken as the first item
    /// of the first output branch.
    /// </summary>
    DatabaseGoo NewDb() => (DatabaseGoo)Solve(new NewDatabaseComponent(), ("Path", Path.Combine(dir, "umi.sqlite3"))).Params.Output[0].VolatileData.Branches[0][0];

    static Guid Box(double x) => RhinoDoc.ActiveDoc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x, 0, 0), new Point3d(x + 1, 1, 1))));

    static UmiObject Stored(Guid id, params string[] names) =>
        UmiObject.Create(null, id.ToString(), names.Select((n, i) => new UmiDataSeries { Name = n, Data = new[] { i + 1.0 }, Units = "kWh", Resolution = "Annual" }));

    [Fact]
    public void NewDatabaseCreatesAnUmiDatabase()
    {
        var db = NewDb();
        Assert.True(db.IsValid);
        Assert.Empty(db.Value.Interface.GetAllSeriesNames());
    }

    [Fact]
    public void StoreSeriesStoresOneSeriesPerObjectBranch()
    {
        var db = NewDb();
        Guid a = Box(0), b = Box(2);
        // Data has one branch per object: a receives 1 and 2, and b receives 3.
        var c = Solve(new StoreSeriesComponent(), ("Obj", new object[] { a, b }), ("Db", db), ("Key", "k"), ("Name", "Heating"),
            ("Data", new[] { new object[] { 1.0, 2.0 }, new object[] { 3.0 } }), ("Units", "kWh"));
        // The database output is the same goo object that came in.
        Assert.Same(db, c.Params.Output[0].VolatileData.Branches[0][0]);
        var stored = db.Value.Interface.GetObjects(new[] { "Heating" }, new[] { a.ToString(), b.ToString() }).ToDictionary(o => o.Id);
        Assert.Equal(new[] { 1.0, 2.0 }, stored[a.ToString()].Data["Heating"].Data);
        Assert.Equal(new[] { 3.0 }, stored[b.ToString()].Data["Heating"].Data);
        Assert.Equal("kWh", stored[b.ToString()].Data["Heating"].Units);
    }

    [Fact]
    public void ListSeriesListsTheStoredNames()
    {
        var db = NewDb();
        db.Value.Interface.StoreData(new[] { Stored(Box(0), "Heating", "Cooling") });
        // The names were stored as Heating then Cooling, but they come back in one branch as
        // Cooling,Heating.
        Assert.Equal("{0}Cooling,Heating", Out(Solve(new ListSeriesComponent(), ("Db", db)), 0));
    }

    [Fact]
    public void GetDataBranchesFollowTheObjectAndNameInputs()
    {
        var db = NewDb();
        Guid a = Box(0), b = Box(2);
        db.Value.Interface.StoreData(new[] { Stored(b, "Cooling", "Heating") });
        var c = Solve(new GetSeriesComponent(), ("Obj", new object[] { a, b }), ("Db", db), ("Name", new object[] { "Heating", "Cooling" }));
        // Paths are {object index; name index}: a, at index 0, has nothing stored and yields no
        // branch, while b, at index 1, gives Heating 2 at {1;0} and Cooling 1 at {1;1}.
        Assert.Equal("{1;0}2 {1;1}1", Out(c, 0));
        Assert.Equal("{1;0}kWh {1;1}kWh", Out(c, 1));
        // An object wired twice takes its first position.
        Assert.Equal("{0;0}2", Out(Solve(new GetSeriesComponent(), ("Obj", new object[] { b, b }), ("Db", db), ("Name", "Heating")), 0));
    }

    [Fact]
    public void ProjectWriterBundlesDocumentWeatherTemplatesAndDatabase()
    {
        var bundle = Path.Combine(dir, "p.umi");
        var c = Solve(new ProjectWriterComponent(), ("Doc", File("site.3dm")), ("Weather", File("boston.epw")), ("Templates", File("lib.json", "{}")),
            ("Db", NewDb()), ("OutPath", bundle), ("Save", true));
        Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        using var zip = ZipFile.OpenRead(bundle);
        // Each input file is bundled under its own file name, and the database goes in as
        // umi.sqlite3.
        Assert.Equal(new[] { "boston.epw", "lib.json", "site.3dm", "umi.sqlite3" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
    }

    [Fact]
    public void ProjectReaderReadsABundleWithNoProjectOpen()
    {
        var bundle = Path.Combine(dir, "p.umi");
        // The bundle is written directly through UmiProject, so only the reader component is
        // exercised.
        new UmiProject { RhinoDocPath = File("site.3dm"), WeatherFilePath = File("boston.epw"), Database = NewDb().Value.Interface }.Save(bundle);
        var c = Solve(new ProjectReaderComponent(), ("Path", bundle), ("Read", true));
        Assert.EndsWith("site.3dm", Out(c, 0));
        Assert.EndsWith("boston.epw", Out(c, 1));
        // Outputs 0 and 1 hold the read document and weather paths, and output 3 holds the bundled
        // database.
        Assert.True(((DatabaseGoo)c.Params.Output[3].VolatileData.Branches[0][0]).IsValid);
        Assert.Contains("GasCarbon", Out(c, 4));
    }

    [Fact]
    public void ReportsTheMistakesItChecksFor()
    {
        var db = NewDb();
        var store = Solve(new StoreSeriesComponent(), ("Obj", new object[] { Box(0), Box(2) }), ("Db", db), ("Key", "k"), ("Name", "Heating"), ("Data", new object[] { 1.0 }));
        // Two objects against one series is refused, and nothing reaches the database.
        Assert.Equal(new[] { "The object count and series count do not match" }, store.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        Assert.Empty(db.Value.Interface.GetAllSeriesNames());

        var write = Solve(new ProjectWriterComponent(), ("Doc", File("site.3dm")), ("Weather", ""), ("Templates", ""), ("Db", db), ("OutPath", ""), ("Save", true));
        // An empty output path is reported as an error.
        Assert.Equal(new[] { "No output path is specified" }, write.RuntimeMessages(GH_RuntimeMessageLevel.Error));

        var read = Solve(new ProjectReaderComponent(), ("Read", true));
        // With no Path set, the warning concerns the current Rhino document, which is not a Umi
        // project.
        Assert.StartsWith("Current Rhino document is not a Umi Project", read.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
    }
}

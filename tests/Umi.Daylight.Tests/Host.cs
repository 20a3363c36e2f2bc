using System.Drawing;
using System.Globalization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.Core;
using Umi.RhinoServices;
using Umi.RhinoServices.AuxiliaryFiles;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Falsecoloring;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;
using UrbanDaylightLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Umi.Daylight.Tests;

// The Rhino stand-in is the host and a project is opened as the RhinoMaster tests open one. The plug-in class (its panel
// field is a WPF type) and so SimulationRunManager's run do not load under Mono; the tests go through the classes they use.
public abstract class Host : IDisposable
{
    protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "umi-dl-" + Guid.NewGuid().ToString("N"))).FullName;
    protected readonly RhinoDoc Doc;
    protected readonly UmiContext Context;
    protected readonly Dictionary<Guid, Color?> Painted = new();

    static Host()
    {
        _ = new Command[] { new UmiSimulateDaylight(), new UmiCancelDaylightSimulation(), new UmiSetDaylightingStreamingMode() };
        // The Daysim stand-ins where the code starts them (under the literal name and as Mono reads it), and UMI's
        // material library and impulse data under the names Constants gives.
        string bin = new SolverSettings().DaysimBinDir;
        foreach (var dir in new[] { bin, bin.Replace('\\', '/') })
        {
            Directory.CreateDirectory(dir);
            foreach (var tool in new[] { "epw2wea", "radfiles2daysim", "gen_dc", "ds_illum", "gen_directsunlight" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Daysim.exe"), Path.Combine(dir, tool + ".exe"), true);
        }
        File.WriteAllText(Constants.MaterialLibPath, "void plastic GenericFloor_20PercentReflectance\n0\n0\n5 0.2 0.2 0.2 0 0\n");
        Directory.CreateDirectory(Constants.ImpulseDir);
        var grid = new LuxData(100) { val = new double[13, 13] };
        for (int i = 0; i < 13; i++)
            for (int j = 0; j < 13; j++)
                grid.val[i, j] = Math.Exp(-0.5 * j - Math.Pow((i - 6) * 0.5, 2));
        grid.SetDimensions(6, 6);
        var lux = new Lux { resx = 13, resy = 13, dxx = 0.5, dyy = 0.5 };
        lux.dat.Add(100, grid);
        lux.SaveProcData(Path.Combine(Constants.ImpulseDir, "test.bin"));
    }

    protected Host()
    {
        RhinoApp.RunScript("_New", false);
        Doc = RhinoDoc.ActiveDoc;
        var modified = new Modified();
        Context = UmiContext.Current = new UmiContext(new BuildingStore(), null, "Campus", new UmiDatabaseInterface(Path.Combine(Dir, "umi.sqlite3")),
            new ProjectSettings(), null, null, Epw(), "testville", new AuxiliaryFileStore(new FileSystem(), Directory.CreateDirectory(Path.Combine(Dir, "sdl-common")).FullName, modified),
            modified, new WorkspaceService(Dir, UmiEventSource.Instance, new WorkspaceFactory(new FileSystem())), UmiEventSource.Instance, new Painter(Painted), null);
        ResultSet.Current = new ResultSet();
    }

    public void Dispose()
    {
        UmiContext.Current = null;
        Directory.Delete(Dir, true);
    }

    class Modified : IActiveDocModifiedSetter
    {
        public void SetActiveDocModified() => RhinoDoc.ActiveDoc.Modified = true;
    }

    class Painter(Dictionary<Guid, Color?> painted) : IFalsecolorer
    {
        public void FalsecolorActiveDoc(IEnumerable<IUmiBuilding> buildings, Func<IUmiBuilding, Color?> getColor)
        {
            foreach (var b in buildings) painted[b.Id] = getColor(b);
        }
    }

    /// <summary>A year of clear-sky hours at 42.4 N, 71 W.</summary>
    string Epw()
    {
        var sun = new UD_SolarCalc.UD_SolarClac();
        var c = CultureInfo.InvariantCulture;
        var lines = new List<string> { "LOCATION,Testville,MA,USA,test,000000,42.4,-71.0,-5.0,10.0" };
        lines.AddRange(Enumerable.Repeat("HEADER", 7));
        for (var t = new DateTime(2001, 1, 1); t.Year == 2001; t = t.AddHours(1))
        {
            double s = Math.Max(0, Math.Sin(sun.deg2rad(sun.solarelevation(42.4, -71, 1, t.Month, t.Day, t.Hour + 0.5, 0, 0, -5, 2001))));
            lines.Add(string.Join(",", new[] { "2001", t.Month.ToString(), t.Day.ToString(), (t.Hour + 1).ToString(), "0", "?" }
                .Concat(Enumerable.Repeat("0", 8))
                .Concat(new[] { (s > 0 ? 850 * Math.Pow(s, 0.3) : 0).ToString("0", c), (120 * s).ToString("0", c) })
                .Concat(Enumerable.Repeat("0", 19))));
        }
        var path = Path.Combine(Dir, "testville.epw");
        File.WriteAllLines(path, lines);
        return path;
    }

    /// <summary>A box building of the open project, x0..x0+4 by 0..4, 3.5 high.</summary>
    protected Guid Building(double x0, string name = null)
    {
        var id = Doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x0, 0, 0), new Point3d(x0 + 4, 4, 3.5))), new ObjectAttributes { Name = name });
        Context.AddBuildings(new UmiBuilding(Doc.Objects.FindId(id), "None", "Office", 3.5, 0.4, 0.4, 0, 0.4, 0.4));
        return id;
    }

    protected string ProjectDirectory => Path.Combine(Dir, "p");

    protected static Result Run(string script)
    {
        var result = Result.Nothing;
        EventHandler<CommandEventArgs> end = (_, e) => result = e.CommandResult;
        Command.EndCommand += end;
        try { RhinoApp.RunScript(script, false); }
        finally { Command.EndCommand -= end; }
        return result;
    }
}

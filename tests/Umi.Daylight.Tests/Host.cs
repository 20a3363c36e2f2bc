using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Falsecoloring;
using Umi.RhinoServices.UmiEvents;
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
        // The Daysim stand-ins where the code starts them, and UMI's material library and impulse data under the names Constants gives.
        DaysimSetup.InstallTools();
        DaysimSetup.WriteMaterialLibrary(Constants.MaterialLibPath);
        DaysimSetup.WriteImpulse(Path.Combine(Constants.ImpulseDir, "test.bin"));
    }

    protected Host()
    {
        RhinoApp.RunScript("_New", false);
        Doc = RhinoDoc.ActiveDoc;
        var epw = Path.Combine(Dir, "testville.epw");
        DaysimSetup.WriteClearSkyEpw(epw);
        Context = UmiContext.Current = TestProject.Open(Dir, epw: epw, events: UmiEventSource.Instance, falsecolorer: new Painter(Painted));
        ResultSet.Current = new ResultSet();
    }

    public void Dispose()
    {
        UmiContext.Current = null;
        Directory.Delete(Dir, true);
    }

    class Painter(Dictionary<Guid, Color?> painted) : IFalsecolorer
    {
        public void FalsecolorActiveDoc(IEnumerable<IUmiBuilding> buildings, Func<IUmiBuilding, Color?> getColor)
        {
            foreach (var b in buildings) painted[b.Id] = getColor(b);
        }
    }

    /// <summary>A box building of the open project, x0..x0+4 by 0..4, 3.5 high.</summary>
    protected Guid Building(double x0, string name = null)
    {
        var id = Doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x0, 0, 0), new Point3d(x0 + 4, 4, 3.5))), new ObjectAttributes { Name = name });
        Context.AddBuildings(new UmiBuilding(Doc.Objects.FindId(id), "None", "Office", 3.5, 0.4, 0.4, 0, 0.4, 0.4));
        return id;
    }

    protected string ProjectDirectory => Path.Combine(Dir, "p");

    protected static Result Run(string script) => TestProject.Run(script);
}

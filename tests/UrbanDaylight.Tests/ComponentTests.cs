/*
 * Tests for the UrbanDaylight Grasshopper components, run the way the host runs them. A class
 * fixture builds and simulates one box project once, and the UDX reader tests all share its file.
 * The other tests build Building objects directly and pass them through the facade, visualisation
 * and sun-hour components. Solve sets the inputs, computes and rejects any error message. Out and
 * Values read the outputs back as text or as typed lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using UrbanDaylight;
using UrbanDaylightLib;
using Xunit;

/// <summary>
/// One project solved once as the host solves it: the Daysim stand-ins laid out where the code starts them (the bin
/// folder under its literal name and under the name Mono reads it as), a June day of weather, the material library and
/// an impulse response; box A (6 x 6 x 7) built and simulated on a ground plate, the progress window pumped until it closes.
/// </summary>
public class SolvedProject : IDisposable
{
    /// <summary>
    /// A random folder under the temp path, holding every file of the one project.
    /// </summary>
    public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    public readonly UD3_Solver Solver = new UD3_Solver();
    /// <summary>
    /// Kept as the builder's raw output item, so a test can check that the solver hands back that
    /// same instance.
    /// </summary>
    public readonly object Building;

    public SolvedProject()
    {
        // Places the Daysim tools where the solver starts them.
        DaysimSetup.InstallTools();
        // STOP = 24 keeps the run to the 24 hours of the weather file.
        var s = new SolverSettings
        {
            PROJDIR = Dir, EPWPATH = Path.Combine(Dir, "june.epw"), MaterialLibPath = Path.Combine(Dir, "material_lib.rad"),
            ImpulseDir = Path.Combine(Dir, "Impulse"), STOP = 24
        };
        DaysimSetup.WriteMaterialLibrary(s.MaterialLibPath);
        // Eight header lines, then 24 hourly rows. EPW fields 15 and 16 (direct normal and diffuse
        // horizontal radiation) are 700 and 120 from hour 7 to hour 18, and 0 otherwise.
        File.WriteAllLines(s.EPWPATH, new[] { "LOCATION,Boston,MA,USA,TMY3,725090,42.4,-71.0,-5.0,6.0" }.Concat(Enumerable.Repeat("X", 7))
            .Concat(Enumerable.Range(1, 24).Select(h => $"2001,6,21,{h},0,?,0,0,0,0,0,0,0,0,{(h > 6 && h < 19 ? "700,120" : "0,0")},0")));
        // Building.LoadFloorIllumDicts takes the first *.bin by name in ImpulseDir, so this one
        // file is the impulse.
        DaysimSetup.WriteImpulse(Path.Combine(s.ImpulseDir, "impulse.bin"));

        // The builder's first output item is the building, with its floors cut at F2F.
        Building = ComponentTests.Solve(new UD3_Builder(), ("GEO", ComponentTests.Box(0, 0, 0, 6, 6, 7))).Params.Output[0].VolatileData.Branches[0][0];
        new GH_Document().AddObject(Solver);
        // AMB is a 60 × 60 m ground plate 1 m thick whose top is at z = 0. RUN true starts the
        // Daysim run.
        ComponentTests.Solve(Solver, ("NAME", "box"), ("BLDG", Building), ("AMB", Brep.CreateFromBox(new BoundingBox(new Point3d(-30, -30, -1), new Point3d(30, 30, 0)))),
            ("SET", s.XMLify()), ("RUN", true));
        // Processes WinForms messages until the progress window closes, or for at most two
        // minutes.
        for (var end = DateTime.Now.AddMinutes(2); Application.OpenForms.Count > 0 && DateTime.Now < end; Thread.Sleep(10)) Application.DoEvents();
    }

    /// <summary>
    /// Output 1 holds the .udx path.
    /// </summary>
    public string Udx => ComponentTests.Out(Solver, 1);

    /// <summary>
    /// Removes the project folder and everything the run wrote into it.
    /// </summary>
    public void Dispose() => Directory.Delete(Dir, true);
}

/// <summary>
/// Each component runs as the host runs it: inputs set by nickname, ComputeData, outputs and messages read back.
/// </summary>
public class ComponentTests : IClassFixture<SolvedProject>
{
    readonly SolvedProject project;

    public ComponentTests(SolvedProject project) => this.project = project;

    internal static T Solve<T>(T c, params (string Name, object Value)[] inputs) where T : GH_Component
    {
        // An object[] value fills the input as a list; any other value becomes a one-item list.
        foreach (var (name, value) in inputs) c.Params.Input.Single(x => x.NickName == name).SetPersistentData(value as object[] ?? new[] { value });
        c.ComputeData();
        // Only errors fail a test; warnings and remarks are allowed.
        Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        return c;
    }

    internal static string Out(GH_Component c, int output)
    {
        var data = c.Params.Output[output].VolatileData;
        // The path is written only when the output has more than one branch, so a single-branch
        // output reads as a plain comma-separated list.
        return string.Join(" ", data.Paths.Select((p, b) => (data.PathCount > 1 ? p.ToString() : "") + string.Join(",", data.Branches[b])));
    }

    /// <summary>
    /// An item that can't be cast to T throws instead of being skipped.
    /// </summary>
    static List<T> Values<T>(GH_Component c, int output, int branch = 0) =>
        c.Params.Output[output].VolatileData.Branches[branch].Select(g => g.CastTo(out T v) ? v : throw new InvalidCastException()).ToList();

    /// <summary>
    /// Adds the box to the active document and returns its ID, which is how a component's GEO input
    /// refers to it.
    /// </summary>
    internal static Guid Box(double x0, double y0, double z0, double x1, double y1, double z1) =>
        RhinoDoc.ActiveDoc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1))));

    /// <summary>
    /// A 6 × 6 box with default settings and a tolerance of 0.001, built with no component
    /// involved.
    /// </summary>
    static Building NewBuilding(double height = 7) =>
        new Building(Brep.CreateFromBox(new BoundingBox(Point3d.Origin, new Point3d(6, 6, height))), new BuildingSettings(), 0.001, CancellationToken.None);

    static IEnumerable<AfSensor> Sensors(Building b) => b.Floors.SelectMany(f => f.af_sensors);

    [Fact]
    public void BuilderBuildsTheReferencedBoxWithItsFloorsAndSettings()
    {
        Guid id = Box(20, 0, 0, 26, 6, 7);
        // With F2F 3.5, the 7 m box cuts into two floors of 3.5 m.
        var c = Solve(new UD3_Builder(), ("GEO", id), ("SET", new BuildingSettings { F2F = 3.5 }.XMLify()));

        var b = Values<Building>(c, 0).Single();
        Assert.Equal(id, b.ID);
        Assert.Equal(new[] { 3.5, 3.5 }, b.Floors.Select(f => f.F2FDistReal));
        // Two floors with four 6 m edges each make eight edges, so 24 sensors means three per
        // edge.
        Assert.Equal(24, Sensors(b).Count());
        // The settings output is XML that reads back to the F2F that was given.
        Assert.Equal(3.5, BuildingSettings.FromXml(Out(c, 1)).F2F);
    }

    [Fact]
    public void SolverRunsDaysimAndWritesTheUdxAtItsPath()
    {
        // The fixture's message loop must have closed every form.
        Assert.Empty(Application.OpenForms);
        // The UDX goes into a folder named after the NAME input, under PROJDIR.
        Assert.Equal(project.Dir + @"\box\box.udx", project.Udx);
        // The solver outputs the same building object it received, not a copy.
        Assert.Same(((GH_ObjectWrapper)project.Building).Value, Values<Building>(project.Solver, 0).Single());
        var result = SimulationResult.FromXml(File.ReadAllText(project.Udx));
        Assert.Equal("box", result.SolverSettings.PROJNAME);
        Assert.Equal(2, result.BuildingResults.Single().FloorResults.Count);
    }

    [Fact]
    public void EnvelopeResultsGiveRadiationPerSensorAndFloorAreaWeightedAverages()
    {
        var c = Solve(new OpenUDXEnv(), ("P", project.Udx));

        var mesh = Values<Mesh>(c, 0).Single();
        var rad = Values<double>(c, 2);
        Assert.Equal(mesh.Faces.Count, Values<Point3d>(c, 1).Count);
        Assert.Equal(mesh.Faces.Count, rad.Count);
        Assert.Equal(mesh.Vertices.Count, Values<double>(c, 3).Count);
        Assert.True(rad.Max() > 0);
        double bcda = Values<double>(c, 4).Single();
        Assert.InRange(bcda, 0.01, 1);
        // Outputs 4 and 6 must agree to nine digits.
        Assert.Equal(bcda, Values<double>(c, 6).Single(), 9);
    }

    [Fact]
    public void FloorResultsGiveOneStoreyVolumeAndAveragesPerFloor()
    {
        var c = Solve(new OpenUDXFloor(), ("P", project.Udx));

        // One branch per floor under a building path; the first is {0;0}.
        Assert.Equal("{0;0}", c.Params.Output[0].VolatileData.Paths[0].ToString());
        var boxes = new[] { 0, 1 }.Select(f => Values<Brep>(c, 0, f).Single().GetBoundingBox(true)).ToList();
        // Floor volumes run from 0 to 3.5 m and from 3.5 m to 7 m.
        Assert.Equal(new[] { 0.0, 3.5 }, boxes.Select(b => Math.Round(b.Min.Z, 6)));
        Assert.Equal(new[] { 3.5, 7.0 }, boxes.Select(b => Math.Round(b.Max.Z, 6)));
        Assert.Equal(6, boxes[0].Max.X - boxes[0].Min.X, 6);
        Assert.All(new[] { 0, 1 }, f => Assert.InRange(Values<double>(c, 1, f).Single(), 0.01, 1));
    }

    [Fact]
    public void SensorResultsGiveValuesPerSensorAndPerVertexOfEachFloor()
    {
        var c = Solve(new OpenUDXSen(), ("P", project.Udx));

        var mesh = Values<Mesh>(c, 0).First();
        var cda = Values<double>(c, 2);
        Assert.Equal(mesh.Faces.Count, Values<Point3d>(c, 1).Count);
        Assert.Equal(mesh.Faces.Count, cda.Count);
        Assert.Equal(mesh.Vertices.Count, Values<double>(c, 3).Count);
        Assert.Equal(mesh.Faces.Count, Values<double>(c, 4).Count);
        Assert.Equal(mesh.Vertices.Count, Values<double>(c, 5).Count);
        // The impulse response depends on each sensor's position relative to the facade, so
        // results vary across the floor.
        Assert.True(cda.Max() > cda.Min());
    }

    [Fact]
    public void VFacadeGradesTheWwrFromBottomToTopFloorOfACopyThatAnotherFacadeLeavesAlone()
    {
        // A height of 10 gives three floors, matching the three values checked below.
        var b = NewBuilding(10);
        var given = Sensors(b).Select(s => s.WWR).ToList();
        // Outputs are taken from c before HulaHoop runs on the same building.
        var c = Solve(new UD3_vFacade(), ("BLDG", b), ("TOP", 0.6), ("BOT", 0.2));
        Solve(new UD3_HulaHoop(), ("BLDG", b), ("DEG", 90.0), ("MIN", 0.2), ("MAX", 0.8));

        // Evenly spaced from BOT to TOP: 0.2, 0.4, 0.6, with one ratio for every sensor on a
        // floor.
        Assert.Equal(new[] { 0.2, 0.4, 0.6 }, Values<Building>(c, 0).Single().Floors.Select(f => Math.Round(f.af_sensors.Select(s => s.WWR).Distinct().Single(), 9)));
        // Building.Copy gives each copy its own floors and AfSensors, so neither component changes
        // the ratios of b.
        Assert.Equal(given, Sensors(b).Select(s => s.WWR));
    }

    [Fact]
    public void CosineFacadeOpensTheCrestsOfTheWaveAlongEachEdge()
    {
        var b = Values<Building>(Solve(new UD3_CosineFacade(), ("BLDG", NewBuilding()), ("FREQ", 3.0), ("BAL", 0.5)), 0).Single();

        // FREQ 3 over three sensors per edge opens the middle one on each of the eight edges: 0,
        // 1, 0.
        Assert.Equal(Enumerable.Repeat(new[] { 0.0, 1, 0 }, 8).SelectMany(x => x), Sensors(b).Select(s => s.WWR));
    }

    [Fact]
    public void HulaHoopSetsTheWwrByOrientationToTheRotatedNorth()
    {
        var b = Values<Building>(Solve(new UD3_HulaHoop(), ("BLDG", NewBuilding()), ("DEG", 90.0), ("MIN", 0.2), ("MAX", 0.8)), 0).Single();

        // With north turned 90°, east normals (X = 1) get 0.8, west normals get 0.2, and north and
        // south get 0.5.
        Assert.All(Sensors(b), s => Assert.Equal(0.5 + 0.3 * s.normal.X, s.WWR, 9));
        Assert.Contains(Sensors(b), s => s.WWR > 0.79);
    }

    [Fact]
    public void FacadeVisualizationGivesOnePatchPerSensorAndCountsOpenAndClosed()
    {
        var b = NewBuilding();
        // Closing one sensor should show up as one closed patch.
        b.Floors[0].af_sensors[0].WWR = 0;
        var c = Solve(new UD3_FacadeVis(), ("BLDG", b));

        Assert.Equal(24, Values<Mesh>(c, 0).Single().Faces.Count);
        Assert.Equal(Sensors(b).Select(s => s.WWR), Values<double>(c, 1));
        // 23 open and 1 closed, one count for each of the 24 sensors.
        Assert.Equal("OpenArea: 23   ClosedArea: 1", Out(c, 2));
    }

    [Fact]
    public void DirectSolarExposureCountsTheHoursAFaceSeesTheSun()
    {
        var m = new Mesh();
        // Two unit squares, at x = 0 and x = 100.
        foreach (var x in new[] { 0, 100 })
        {
            int v = m.Vertices.Count;
            foreach (var (dx, dy) in new[] { (0, 0), (1, 0), (1, 1), (0, 1) }) m.Vertices.Add(new Point3d(x + dx, dy, 0));
            m.Faces.AddFace(v, v + 1, v + 2, v + 3);
        }
        // Meshes made by Rhino carry texture coordinates, which the colouring sets.
        for (int i = 0; i < 8; i++) m.TextureCoordinates.SetTextureCoordinate(i, 0, 0);
        // The shelter box encloses the first square completely, so that square never sees the sun.
        var shelter = Brep.CreateFromBox(new BoundingBox(new Point3d(-1, -1, -1), new Point3d(2, 2, 1)));
        // Sun positions every half hour from 4:00 to 21:00, which gives up to 35 samples.
        var c = Solve(new UD3_HourCounter(), ("MESH", m), ("AMB", shelter), ("LOC", "mth:6,day:21,tzone:-5,lat:42.4,long:-71,incr:0.5,maxh:12,starth:4,stoph:21"));

        var sun = Values<Vector3d>(c, 2);
        Assert.InRange(sun.Count, 25, 30);
        // Every sun vector kept is higher than 8 degrees.
        Assert.All(sun, v => Assert.True(v.Z > Math.Sin(8 * Math.PI / 180)));
        // One value per vertex: 0 for the four vertices of the sheltered square, and 0.5 h times
        // the number of sun vectors for the open one.
        Assert.Equal(Enumerable.Repeat(0.0, 4).Concat(Enumerable.Repeat(0.5 * sun.Count, 4)), Values<double>(c, 1));
    }

    [Fact]
    public void SettingsFormsWriteBackWhatIsTyped()
    {
        var b = new BuildingSettings();
        Type(new GeoParametersInput(ref b), ("textBox_F2F", "4.5"), ("textBox_WWRS", "0.7"));
        Assert.Equal(4.5, b.F2F);
        Assert.Equal(0.7, b.WWRS);
        // Fields that weren't typed keep their defaults. "SUN" makes Building.setOCCschedule use
        // the sun-up hours of the weather file.
        Assert.Equal("SUN", b.SchedulePath);

        var s = new SolverSettings();
        Type(new SimulationParametersInput(ref s), ("textBox_AB", "5"), ("textBoxProjDir", "/tmp/ud"));
        Assert.Equal(5, s.AB);
        Assert.Equal("/tmp/ud", s.PROJDIR);
        // STOP stays at a full year of 8760 hours.
        Assert.Equal(8760, s.STOP);
    }

    static void Type(Form form, params (string Box, string Text)[] typed)
    {
        form.Shown += (o, e) =>
        {
            // Controls are found by name anywhere in the form. Clicking OK writes the values back
            // and closes the form.
            foreach (var (box, text) in typed) form.Controls.Find(box, true).Single().Text = text;
            ((Button)form.Controls.Find("button_PARAMOK", true).Single()).PerformClick();
        };
        // Blocks until the OK click in the Shown handler closes the dialog.
        form.ShowDialog();
    }
}

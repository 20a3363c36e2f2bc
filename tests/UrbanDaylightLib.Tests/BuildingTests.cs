/*
 * Tests the daylight library's building model: floor cutting with facade and plate sensors,
 * envelope sensors and their culling against neighbours, and XML round trips of settings and
 * results. It also tests the lux-grid lookup, the area of quad-face sensors and the reading of ILL
 * result files. Buildings are boxes from TempDir.Box wrapped by BoxBuilding with fixed meshing and
 * south and north window ratios, and each is disposed at the end of its test. TempDir gives
 * subclasses a temporary folder and removes it on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Rhino.Geometry;
using UrbanDaylightLib;
using Xunit;

/// <summary>
/// A fresh folder per test, removed afterwards.
/// </summary>
public abstract class TempDir : IDisposable
{
    /// <summary>
    /// The folder is created when the instance is built, and Dispose removes it recursively with
    /// everything inside.
    /// </summary>
    protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    /// <summary>
    /// The helper is static, so classes not derived from TempDir, such as BuildingTests, can use
    /// it; the box stands on z = 0 and rises to the given height.
    /// </summary>
    public static Brep Box(double x0, double y0, double x1, double y1, double height) =>
        Brep.CreateFromBox(new BoundingBox(new Point3d(x0, y0, 0), new Point3d(x1, y1, height)));

    public void Dispose() => Directory.Delete(Dir, true);
}

public class BuildingTests
{
    static Building BoxBuilding(Brep box) =>
        new Building(box, new BuildingSettings { EnvelopeMeshing = 3, WWRS = 0.8, WWRN = 0.2 }, Guid.NewGuid(), 0.001, CancellationToken.None);

    [Fact]
    public void FloorsAreCutAtTheStoreyHeightWithFacadeSensorsAroundEachPlate()
    {
        using var b = BoxBuilding(TempDir.Box(0, 0, 6, 6, 7));

        // 7 high with F2F 3: two storeys of 3.5, plates at 0.85 and 4.35 above the base.
        Assert.Equal(2, b.Floors.Count);
        Assert.All(b.Floors, f => Assert.Equal(3.5, f.F2FDistReal, 9));
        Assert.Equal(new[] { 0.85, 4.35 }, b.Floors.Select(f => Math.Round(f.vi_sensors[0].node.Z, 6)));
        Assert.Equal(36, b.Floors[0].Area, 6);
        var af = b.Floors[0].af_sensors;
        // The 24 m perimeter split into 3 m wide sensors gives 8, two per side; the two facing -Y
        // sit on the y = 0 wall and take the south ratio.
        Assert.Equal(8, af.Count);
        Assert.All(af, a => Assert.Equal(3, a.width, 9));
        var south = af.Where(a => a.normal.Y < -0.9).ToList();
        Assert.Equal(2, south.Count);
        Assert.All(south, a => Assert.Equal(0, a.node.Y, 9));
        Assert.All(south, a => Assert.Equal(0.8, a.WWR));
        Assert.All(af.Where(a => a.normal.Y > 0.9), a => Assert.Equal(0.2, a.WWR));
        Assert.Equal(b.EnvMesh.Faces.Count, b.EnvSensors.Length);
        // Envelope area is the top and bottom at 36 each plus four 6 by 7 walls at 42 each, 240 in
        // total.
        Assert.Equal(2 * 36 + 4 * 42, b.EnvSensors.Sum(s => s.area), 6);
        // No sensor node lies inside the envelope, so every node sits on or outside the surface.
        Assert.All(b.EnvSensors, s => Assert.False(b.Envelope.IsPointInside(s.node, 0.001, false)));
    }

    [Fact]
    public void EnvelopeSensorsInsideANeighbourAreCulled()
    {
        using var a = BoxBuilding(TempDir.Box(0, 0, 6, 6, 7));
        using var b = BoxBuilding(TempDir.Box(6, 0, 12, 6, 7));

        // a is in the culler list itself, yet only its +X face, shared with b at x = 6, ends up
        // culled.
        a.cullListEnvSensors(new ISensorCuller[] { a, b }, new Brep[0], CancellationToken.None);

        var shared = a.EnvSensors.Select((s, i) => (s, i)).Where(x => x.s.normal.X > 0.9).Select(x => x.i).ToList();
        Assert.NotEmpty(shared);
        Assert.All(shared, i => Assert.Equal(0, a.EnvCullList[i]));
        // Culled sensors are 0 and kept ones are 1, so the sum equals the number of sensors not
        // facing +X.
        Assert.Equal(a.EnvSensors.Length - shared.Count, a.EnvCullList.Sum());
    }

    [Fact]
    public void SettingsAndResultsRoundTripThroughXml()
    {
        var bs = BuildingSettings.FromXml(new BuildingSettings { F2F = 4.2, F2FSTRICT = true, WWRE = 0.1, SchedulePath = @"C:\UD\LIB\SCHEDULES\OFFICE.CSV" }.XMLify());
        Assert.Equal((4.2, true, 0.1, @"C:\UD\LIB\SCHEDULES\OFFICE.CSV"), (bs.F2F, bs.F2FSTRICT, bs.WWRE, bs.SchedulePath));
        var ss = SolverSettings.FromXml(new SolverSettings { START = 10, AA = 0.15, CB_Impulse = false, PROJDIR = @"C:\x", PROJNAME = "p", EPWPATH = @"C:\w\city.epw" }.XMLify());
        // ProjectPath joins PROJDIR and PROJNAME, and WeaPath takes the EPW file's name with a
        // .wea ending.
        Assert.Equal((10, 0.15, false, @"C:\x\p"), (ss.START, ss.AA, ss.CB_Impulse, ss.ProjectPath));
        Assert.EndsWith("city.wea", ss.WeaPath);

        using var b = BoxBuilding(TempDir.Box(0, 0, 6, 6, 7));
        var back = SimulationResult.FromXml(new SimulationResult { BuildingResults = { new BuildingResults(b) }, SolverSettings = ss }.XMLify());
        var r = back.BuildingResults.Single();
        Assert.Equal(b.THE_ID, r.ID);
        Assert.Equal(b.EnvMesh.Faces.Count, r.Envelope.toMesh().Faces.Count);
        Assert.Equal(b.EnvSensors.Select(s => s.node), r.Envelope.Sensors);
        Assert.Equal(2, r.FloorResults.Count);
        // The second floor's solid spans 36 m² over 3.5 m, which is 126 m³, starting at z = 3.5.
        Assert.Equal(36 * 3.5, r.FloorResults[1].VolumeSolid().GetVolume(), 6);
        Assert.Equal(3.5, r.FloorResults[1].VolumeSolid().GetBoundingBox(true).Min.Z, 6);
        Assert.Equal("p", back.SolverSettings.PROJNAME);

        // The results also go into the project's result set as an array.
        var serializer = new XmlSerializer(typeof(BuildingResults[]));
        var text = new StringWriter();
        serializer.Serialize(text, new[] { r });
        // The sensor count also survives serializing the results as an array.
        Assert.Equal(r.FloorResults[0].Mesh.Sensors.Count, ((BuildingResults[])serializer.Deserialize(new StringReader(text.ToString())))[0].FloorResults[0].Mesh.Sensors.Count);
    }

    [Fact]
    public void TheImpulseLookupReadsTheMiddleColumnStraightBehindTheFacade()
    {
        var grid = new LuxData(100) { val = new double[13, 13] };
        // Only val[i, 0] is filled, holding i, so the factor 6 in the expected value is the entry
        // at i = 6, the middle of 13.
        for (int i = 0; i < 13; i++) grid.val[i, 0] = i;
        grid.SetDimensions(6, 6);

        Assert.Equal(6 * 0.07 * 100 * 1.397, grid.xyz_inter_ideal_AFinLUX(100, 0, 0), 9);
    }

    [Fact]
    public void QuadSensorAreaUsesBothTrianglesOfTheQuad()
    {
        var m = new Mesh();
        m.Vertices.Add(new Point3d(0, 0, 0));
        m.Vertices.Add(new Point3d(2, 0, 0));
        m.Vertices.Add(new Point3d(1, 1, 0));
        m.Vertices.Add(new Point3d(0, 1, 0));
        m.Faces.AddFace(0, 1, 2, 3);

        // Triangle 0,1,2 has area 1 and triangle 0,2,3 has area 0.5, giving 1.5, which matches the
        // trapezoid's own area of (2 + 1) / 2 × 1.
        Assert.Equal(1.5, UD_GeoProcessing.genFaceSensors(m)[0].area, 9);
    }

    [Fact]
    public void IllFilesAreReadInTheCultureTheyAreWrittenIn()
    {
        var file = Path.GetTempFileName();
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // Values use '.' decimals and a double space before the fourth column.
            File.WriteAllLines(file, new[] { "1 1 0.500  1.5 2.25", "1 1 1.500  3.75 0" });
            // German culture uses ',' as its decimal separator, so the '.' values must still parse
            // as written.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // With the arguments 1 and 2, the first returned row is the second line's last two
            // values; with no extra arguments, it is the first line's.
            Assert.Equal(new[] { 3.75, 0 }, RadianceFileProcessing.loadILL(file, 1, 2)[0]);
            Assert.Equal(new[] { 1.5, 2.25 }, RadianceFileProcessing.loadILL(file)[0]);
        }
        finally
        {
            // Restoring the culture lets later code on this thread parse as before.
            CultureInfo.CurrentCulture = culture;
            File.Delete(file);
        }
    }
}

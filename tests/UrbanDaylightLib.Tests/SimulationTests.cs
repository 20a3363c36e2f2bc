/*
 * Each test runs the Daysim pipeline inside its own temporary directory, using the tools that
 * DaysimSetup installs in the constructor. Project builds solver settings that point into that
 * directory and writes the material library, weather file and impulse data that a run reads. The
 * tests cover a full SolverShared run and its udx result, the exception raised when a tool fails,
 * the header and PATH handling of outdoor runs, and how Lux parses impulse output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Rhino.Geometry;
using UrbanDaylightLib;
using UrbanDaylightLib.Daysim;
using Xunit;

/// <summary>
/// Runs through the Daysim stand-ins, laid out where the code starts them: the bin folder the
/// settings name, under its literal name and under the name Mono reads it as (backslashes as
/// slashes).
/// </summary>
public class SimulationTests : TempDir
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the tools are installed again before every
    /// test.
    /// </summary>
    public SimulationTests() => DaysimSetup.InstallTools();

    /// <summary>
    /// All paths sit under Dir, and the files are written before the settings are returned, because
    /// Run reads them.
    /// </summary>
    SolverSettings Project()
    {
        var settings = new SolverSettings
        {
            PROJDIR = Path.Combine(Dir, "proj"), PROJNAME = "box", EPWPATH = Path.Combine(Dir, "testville.epw"),
            MaterialLibPath = Path.Combine(Dir, "material_lib.rad"), ImpulseDir = Path.Combine(Dir, "Impulse")
        };
        DaysimSetup.WriteMaterialLibrary(settings.MaterialLibPath);
        DaysimSetup.WriteClearSkyEpw(settings.EPWPATH);
        DaysimSetup.WriteImpulse(Path.Combine(settings.ImpulseDir, "test.bin"));
        return settings;
    }

    [Fact]
    public void RunSimulatesTheBuildingThroughDaysimAndWritesTheUdx()
    {
        var settings = Project();
        var b = new Building(Box(0, 0, 6, 6, 7), new BuildingSettings { EnvelopeMeshing = 3 }, 0.001, CancellationToken.None);
        var ground = Brep.CreateFromBox(new BoundingBox(new Point3d(-30, -30, -1), new Point3d(30, 30, 0)));

        string udx = new SolverShared(new List<Building> { b }, new List<Brep>(), new List<Brep> { ground }, settings).Run(CancellationToken.None);

        // The expected path joins PROJDIR to the rest with a backslash, matching how the solver
        // composes it.
        Assert.Equal(settings.PROJDIR + @"\box\box.udx", udx);
        var r = SimulationResult.FromXml(File.ReadAllText(udx)).BuildingResults.Single();
        Assert.Equal(b.ID.ToString(), r.ID);
        // Pairs each envelope sensor with the radiation entry at the same index, then averages the
        // entries whose normal passes the test. A normal of (0,0,1) counts as roof, and the 0.9
        // thresholds leave out slanted faces.
        double Rad(Func<Vector3d, bool> facing) => b.EnvSensors.Select((s, i) => (s, i)).Where(x => facing(x.s.normal)).Average(x => r.EnvelopeSensorRadiation[x.i]);
        double roof = Rad(n => n.Z > 0.9), south = Rad(n => n.Y < -0.9), north = Rad(n => n.Y > 0.9);
        // The order roof > south > north > 0 expects a northern-hemisphere site, where the south
        // face gets more sun than the north face.
        Assert.True(roof > south && south > north && north > 0, $"{roof} {south} {north}");
        // A year of sun on a roof at 42 N: between 1000 and 2000 kWh/m².
        Assert.InRange(roof, 1000, 2000);

        Assert.Equal(2, r.FloorResults.Count);
        var floor = r.FloorResults[0];
        Assert.InRange(r.AverageContinuousDaylightAutonomy, 0.01, 1);
        Assert.InRange(r.SpatialDaylightAutonomy, 0, 1);
        double Cda(Func<Point3d, bool> where) => floor.Mesh.Sensors.Select((p, i) => (p, i)).Where(x => where(x.p)).Average(x => floor.CentroidCDA[x.i]);
        // Sensors at Y below 2, the south side, must average a higher CDA than those above 4.
        Assert.True(Cda(p => p.Y < 2) > Cda(p => p.Y > 4));
        // VertexCDA must hold one value for each vertex of the floor mesh.
        Assert.Equal(floor.Mesh.toMesh().Vertices.Count, floor.VertexCDA.Length);
    }

    [Fact]
    public void AFailingToolRaisesADaysimExceptionWithItsOutput()
    {
        var b = new Building(Box(0, 0, 6, 6, 7), new BuildingSettings(), 0.001, CancellationToken.None);
        b.PrepareDirectory(Path.Combine(Dir, "p"));
        // The header names a radiance file that does not exist, so radfiles2daysim fails, and its
        // stderr should mention that file.
        File.WriteAllText(b.HeaPath, "project_name Env0\nproject_directory " + b.WorkDir + "\\\nradiance_source_files 1, missing.rad\n");

        var e = Assert.Throws<DaysimException>(() =>
            SolverShared.RunDaysim(new SolverSettings(), b, () => false, () => { }, CancellationToken.None, true));

        Assert.Equal("radfiles2daysim", e.RunResult.Component.Name);
        Assert.Contains("missing.rad", e.RunResult.Stderr);
    }

    [Fact]
    public void OutdoorRunsWriteACompleteHeaderAndAddTheToolFoldersToThePathOnce()
    {
        // PATH is saved here so the finally block can restore it, because runDAYSIM changes the
        // process environment.
        string path = Environment.GetEnvironmentVariable("PATH"), dir = Directory.CreateDirectory(Path.Combine(Dir, "out")).FullName;
        try
        {
            UD_RunAutoDaysim3.runDAYSIM(dir, "Out", 0, new OutdoorSolverSettings());
            string once = Environment.GetEnvironmentVariable("PATH");
            // If a second run leaves PATH unchanged, the tool folders were added only once.
            UD_RunAutoDaysim3.runDAYSIM(dir, "Out", 0, new OutdoorSolverSettings());
            Assert.Equal(once, Environment.GetEnvironmentVariable("PATH"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }

        string hea = File.ReadAllText(dir + @"\Out0.hea");
        Assert.Contains("bin_directory\t\t" + @"C:\UD\bin\DAYSIM\bin_windows\", hea);
        Assert.Contains("material_directory\t" + @"C:\UD\bin\DAYSIM\materials\", hea);
    }

    [Fact]
    public void ImpulseHoursThatFillOneBrightnessBinParseToThatBinAlone()
    {
        File.WriteAllLines(Dir + "/pts", new[] { "0 0 0 0 0 1", "1 0 0 0 0 1", "0 1 0 0 0 1", "1 1 0 0 0 1" });
        // 8760 identical lines, one for each hour of the year.
        File.WriteAllLines(Dir + "/fit", Enumerable.Repeat("6 21 12.5 0 1 2 3 4", 8760));
        File.WriteAllLines(Dir + "/af", Enumerable.Repeat("6 21 12.5 0 350", 8760));
        var lux = new Lux();

        Assert.True(lux.ParseFiles(Dir + "/pts", Dir + "/fit", Dir + "/af"));
        // Every hour carries the same value, 350, so only one brightness bin is filled.
        Assert.Equal(new[] { 350 }, lux.dat.Keys);
        // The largest value in ideal must equal 1 to nine decimal places.
        Assert.Equal(1, lux.ideal.Maxv(), 9);
    }
}

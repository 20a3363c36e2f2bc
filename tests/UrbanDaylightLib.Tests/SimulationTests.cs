using System;
using System.Collections.Generic;
using System.Globalization;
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
    static readonly string[] Tools = { "epw2wea", "radfiles2daysim", "gen_dc", "ds_illum", "gen_directsunlight" };

    public SimulationTests()
    {
        string bin = new SolverSettings().DaysimBinDir;
        foreach (var dir in new[] { bin, bin.Replace('\\', '/') })
        {
            Directory.CreateDirectory(dir);
            foreach (var tool in Tools)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Daysim.exe"), Path.Combine(dir, tool + ".exe"), true);
        }
    }

    SolverSettings Project()
    {
        var settings = new SolverSettings
        {
            PROJDIR = Path.Combine(Dir, "proj"), PROJNAME = "box", EPWPATH = Path.Combine(Dir, "testville.epw"),
            MaterialLibPath = Path.Combine(Dir, "material_lib.rad"), ImpulseDir = Path.Combine(Dir, "Impulse")
        };
        File.WriteAllText(settings.MaterialLibPath, "void plastic GenericFloor_20PercentReflectance\n0\n0\n5 0.2 0.2 0.2 0 0\n");
        WriteEpw(settings.EPWPATH);
        WriteImpulse(Path.Combine(settings.ImpulseDir, "test.bin"));
        return settings;
    }

    /// <summary>A year of clear-sky hours at 42.4 N, 71 W (UTC-5).</summary>
    static void WriteEpw(string path)
    {
        var sun = new UD_SolarCalc.UD_SolarClac();
        var lines = new List<string> { "LOCATION,Testville,MA,USA,test,000000,42.4,-71.0,-5.0,10.0" };
        lines.AddRange(Enumerable.Repeat("HEADER", 7));
        for (var t = new DateTime(2001, 1, 1); t.Year == 2001; t = t.AddHours(1))
        {
            double s = Math.Max(0, Math.Sin(sun.deg2rad(sun.solarelevation(42.4, -71, 1, t.Month, t.Day, t.Hour + 0.5, 0, 0, -5, 2001))));
            var fields = new[] { "2001", t.Month.ToString(), t.Day.ToString(), (t.Hour + 1).ToString(), "0", "?" }
                .Concat(Enumerable.Repeat("0", 8))
                .Concat(new[] { (s > 0 ? 850 * Math.Pow(s, 0.3) : 0).ToString("0", CultureInfo.InvariantCulture), (120 * s).ToString("0", CultureInfo.InvariantCulture) })
                .Concat(Enumerable.Repeat("0", 19));
            lines.Add(string.Join(",", fields));
        }
        File.WriteAllLines(path, lines);
    }

    /// <summary>An impulse response falling off with depth and to the sides, 6 by 6 wide.</summary>
    static void WriteImpulse(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        var grid = new LuxData(100) { val = new double[13, 13] };
        for (int i = 0; i < 13; i++)
            for (int j = 0; j < 13; j++)
                grid.val[i, j] = Math.Exp(-0.5 * j - Math.Pow((i - 6) * 0.5, 2));
        grid.SetDimensions(6, 6);
        var lux = new Lux { resx = 13, resy = 13, dxx = 0.5, dyy = 0.5 };
        lux.dat.Add(100, grid);
        lux.SaveProcData(path);
    }

    [Fact]
    public void RunSimulatesTheBuildingThroughDaysimAndWritesTheUdx()
    {
        var settings = Project();
        var b = new Building(Box(0, 0, 6, 6, 7), new BuildingSettings { EnvelopeMeshing = 3 }, 0.001, CancellationToken.None);
        var ground = Brep.CreateFromBox(new BoundingBox(new Point3d(-30, -30, -1), new Point3d(30, 30, 0)));

        string udx = new SolverShared(new List<Building> { b }, new List<Brep>(), new List<Brep> { ground }, settings).Run(CancellationToken.None);

        Assert.Equal(settings.PROJDIR + @"\box\box.udx", udx);
        var r = SimulationResult.FromXml(File.ReadAllText(udx)).BuildingResults.Single();
        Assert.Equal(b.ID.ToString(), r.ID);
        double Rad(Func<Vector3d, bool> facing) => b.EnvSensors.Select((s, i) => (s, i)).Where(x => facing(x.s.normal)).Average(x => r.EnvelopeSensorRadiation[x.i]);
        double roof = Rad(n => n.Z > 0.9), south = Rad(n => n.Y < -0.9), north = Rad(n => n.Y > 0.9);
        Assert.True(roof > south && south > north && north > 0, $"{roof} {south} {north}");
        // A year of sun on a roof at 42 N: between 1000 and 2000 kWh/m².
        Assert.InRange(roof, 1000, 2000);

        Assert.Equal(2, r.FloorResults.Count);
        var floor = r.FloorResults[0];
        Assert.InRange(r.AverageContinuousDaylightAutonomy, 0.01, 1);
        Assert.InRange(r.SpatialDaylightAutonomy, 0, 1);
        double Cda(Func<Point3d, bool> where) => floor.Mesh.Sensors.Select((p, i) => (p, i)).Where(x => where(x.p)).Average(x => floor.CentroidCDA[x.i]);
        Assert.True(Cda(p => p.Y < 2) > Cda(p => p.Y > 4));
        Assert.Equal(floor.Mesh.toMesh().Vertices.Count, floor.VertexCDA.Length);
    }

    [Fact]
    public void AFailingToolRaisesADaysimExceptionWithItsOutput()
    {
        var b = new Building(Box(0, 0, 6, 6, 7), new BuildingSettings(), 0.001, CancellationToken.None);
        b.PrepareDirectory(Path.Combine(Dir, "p"));
        File.WriteAllText(b.HeaPath, "project_name Env0\nproject_directory " + b.WorkDir + "\\\nradiance_source_files 1, missing.rad\n");

        var e = Assert.Throws<DaysimException>(() =>
            SolverShared.RunDaysim(new SolverSettings(), b, () => false, () => { }, CancellationToken.None, true));

        Assert.Equal("radfiles2daysim", e.RunResult.Component.Name);
        Assert.Contains("missing.rad", e.RunResult.Stderr);
    }

    [Fact]
    public void OutdoorRunWritesACompleteHeader()
    {
        string path = Environment.GetEnvironmentVariable("PATH"), dir = Directory.CreateDirectory(Path.Combine(Dir, "out")).FullName;
        try
        {
            UD_RunAutoDaysim3.runDAYSIM(dir, "Out", 0, new OutdoorSolverSettings());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }

        string hea = File.ReadAllText(dir + @"\Out0.hea");
        Assert.Contains("bin_directory\t\t" + @"C:\UD\bin\DAYSIM\bin_windows\", hea);
        Assert.Contains("material_directory\t" + @"C:\UD\bin\DAYSIM\materials\", hea);
    }
}

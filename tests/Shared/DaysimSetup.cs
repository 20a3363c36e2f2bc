using System.Globalization;
using UrbanDaylightLib;

// Test set-up shared by the daylight test projects: the Daysim stand-ins where the code starts them, and the files a run reads.
static class DaysimSetup
{
    /// <summary>The stand-ins in the settings' bin folder, under its literal name and under the name Mono reads it as (backslashes as slashes).</summary>
    public static void InstallTools()
    {
        string bin = new SolverSettings().DaysimBinDir;
        foreach (var dir in new[] { bin, bin.Replace('\\', '/') })
        {
            Directory.CreateDirectory(dir);
            foreach (var tool in new[] { "epw2wea", "radfiles2daysim", "gen_dc", "ds_illum", "gen_directsunlight" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Daysim.exe"), Path.Combine(dir, tool + ".exe"), true);
        }
    }

    public static void WriteMaterialLibrary(string path) => File.WriteAllText(path, "void plastic GenericFloor_20PercentReflectance\n0\n0\n5 0.2 0.2 0.2 0 0\n");

    /// <summary>An impulse response falling off with depth and to the sides, 6 by 6 wide.</summary>
    public static void WriteImpulse(string path)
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

    /// <summary>A year of clear-sky hours at 42.4 N, 71 W (UTC-5).</summary>
    public static void WriteClearSkyEpw(string path)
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
        File.WriteAllLines(path, lines);
    }
}

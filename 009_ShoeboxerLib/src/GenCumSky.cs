using System.Diagnostics;

namespace ShoeboxerLib;

/// <summary>
/// Writes and runs the batch files of the cumulative-sky radiation run: the sky and octree
/// (GenCumSky.bat), then rtrace over the sensor points (&lt;project&gt;.bat, giving &lt;project&gt;.dat).
/// </summary>
public static class GenCumSky
{
    private static string Env(string radiancePath, string binPath) =>
        "SET RAYPATH=" + radiancePath + "\\lib\r\nSET PATH=" + radiancePath + "\\bin;" + binPath + ";%PATH%\r\n";

    /// <summary>
    /// The sky comes from the weather file's year at the location in its first (LOCATION) line;
    /// the octree holds the material library, the scene and the sky.
    /// </summary>
    public static void writeGenCumSkySceneBat(string dir, string projName, string epw, string radiancePath, string daysimPath, string matLib)
    {
        // LOCATION,city,state,country,source,WMO,latitude,longitude,time zone,elevation
        var loc = File.ReadLines(epw.Trim('"')).First().Split(',');
        double P(int i) => double.Parse(loc[i], System.Globalization.CultureInfo.InvariantCulture);
        File.WriteAllText(dir + "\\GenCumSky.rad",
            "void brightfunc skyfunc\n2 skybright GenCumSky.cal\n0\n0\n\nskyfunc glow sky_glow\n0\n0\n4 1 1 1 0\n\nsky_glow source sky\n0\n0\n4 0 0 1 180\n");
        // Radiance counts longitudes and meridians west-positive; the weather file east-positive.
        File.WriteAllText(dir + "\\GenCumSky.bat", Env(radiancePath, Path.Combine(daysimPath, "bin_windows")) + FormattableString.Invariant(
            $"gencumulativesky +s1 -a {P(6)} -o {-P(7)} -m {-P(8) * 15} -E -time 0 24 -date 1 1 12 31 {epw} > GenCumSky.cal\r\n") +
            $"oconv {matLib} GenCumSkyScene.rad GenCumSky.rad > {projName}.oct\r\n");
    }

    public static void writeAllBat(string projDir, string projName, string radParams, string radiancePath, string daysimBinPath)
    {
        File.WriteAllText(Path.Combine(projDir, projName, projName + ".bat"), Env(radiancePath, daysimBinPath) +
            $"rtrace {radParams} {projName}.oct < {projName}.pts > {projName}.dat\r\n");
    }

    /// <summary>Runs the batch file with cmd.exe in its own folder and waits for it.</summary>
    public static void RunBat(string batPath)
    {
        using var p = Process.Start(new ProcessStartInfo("cmd.exe", "/c \"" + batPath + "\"")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = Path.GetDirectoryName(batPath)
        });
        p.WaitForExit();
    }
}

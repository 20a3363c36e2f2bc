// Stand-in for the Radiance tools the sky batch files call (gencumulativesky, oconv, rtrace): the year's sky from the weather file, irradiance at sensor points.
using System.Globalization;
using System.Text;

namespace Tools;

static class Radiance
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static double D(string s) => double.Parse(s, Inv);

    /// <summary>
    /// gencumulativesky [-a lat] [-o lon] [-m meridian] [-time h0 h1] [-date m0 d0 m1 d1] [flags] weather.epw: the year's sky
    /// radiance per sky patch (kWh/m2 sr) to standard output, direct sun put in the patch it stands in, diffuse spread evenly.
    /// Longitudes and meridians count west-positive, as in Radiance.
    /// </summary>
    public static int GenCumulativeSky(string[] args)
    {
        var w = Weather.Read(WinPath.In(args[args.Length - 1]));
        double h0 = 0, h1 = 24;
        int d0 = 1, d1 = 365;
        for (var i = 0; i < args.Length - 1; i++)
        {
            switch (args[i])
            {
                case "-a": w.Lat = D(args[++i]); break;
                case "-o": w.Lon = -D(args[++i]); break;
                case "-m": w.TimeZone = -D(args[++i]) / 15; break;
                case "-time": h0 = D(args[++i]); h1 = D(args[++i]); break;
                case "-date":
                    d0 = Weather.DayOfYear(int.Parse(args[i + 1]), int.Parse(args[i + 2]));
                    d1 = Weather.DayOfYear(int.Parse(args[i + 3]), int.Parse(args[i + 4]));
                    i += 4;
                    break;
            }
        }
        var patches = Weather.Patches;
        var radiance = new double[patches.Length];
        for (var i = 0; i < 8760; i++)
        {
            var day = Weather.DayOfYear(w.Month[i], w.Day[i]);
            if (day < d0 || day > d1 || w.Hour[i] - 1 < h0 || w.Hour[i] > h1) continue;
            for (var p = 0; p < patches.Length; p++) radiance[p] += w.Diffuse[i] / Math.PI / 1000;
            if (w.Sun(i) is not V sun) continue;
            var at = Weather.PatchOf(sun);
            radiance[at] += w.Direct[i] / patches[at].sr / 1000;
        }
        var sb = new StringBuilder("{ Cumulative sky of " + args[args.Length - 1] + ": per sky patch, direction x y z, solid angle (sr), radiance (kWh/m2 sr) }\n");
        for (var p = 0; p < patches.Length; p++)
            sb.Append(string.Format(Inv, "{0:0.#####} {1:0.#####} {2:0.#####} {3:0.#######} {4:0.######}\n", patches[p].dir.X, patches[p].dir.Y, patches[p].dir.Z, patches[p].sr, radiance[p]));
        Console.Out.Write(sb.ToString());
        return 0;
    }

    /// <summary>oconv [options] scene.rad ...: the "octree" is the scene files' text, in order, to standard output.</summary>
    public static int Oconv(string[] args)
    {
        var sb = new StringBuilder("#?RADIANCE\n# oconv " + string.Join(" ", args) + "\n");
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i] is "-i" or "-r" or "-n") { i++; continue; }
            if (args[i].StartsWith("-")) continue;
            sb.Append("# ").Append(args[i]).Append('\n').Append(File.ReadAllText(WinPath.In(args[i]))).Append('\n');
        }
        Console.Out.Write(sb.ToString());
        return 0;
    }

    /// <summary>
    /// rtrace [-I] [-h] [options] scene.oct &lt; "x y z dx dy dz" lines: with -I the irradiance at each point facing its direction,
    /// else the sky's radiance along it, as "r g b" from the octree's brightfunc sky (its .cal file found beside or on RAYPATH).
    /// </summary>
    public static int Rtrace(string[] args)
    {
        var scene = File.ReadAllLines(WinPath.In(args[args.Length - 1])).Where(l => !l.TrimStart().StartsWith("#") && !l.TrimStart().StartsWith("!"))
            .SelectMany(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
        string cal = null;
        for (var i = 0; i + 2 < scene.Count && cal == null;)
        {
            // A primitive: modifier type identifier, then the counted string, integer and real arguments.
            var type = scene[i + 1];
            var strings = scene.Skip(i + 4).Take(int.Parse(scene[i + 3])).ToList();
            if (type == "brightfunc" && strings.Count > 1) cal = strings[1];
            i += 4 + strings.Count;
            i += 1 + int.Parse(scene[i]);
            i += 1 + int.Parse(scene[i]);
        }
        if (cal == null) throw new InvalidDataException("the octree has no brightfunc sky");
        var calPath = WinPath.Find(cal) ?? WinPath.OnPath(Environment.GetEnvironmentVariable("RAYPATH"), cal).Select(p => WinPath.Find(p)).FirstOrDefault(f => f != null)
            ?? throw new FileNotFoundException("cannot find " + cal);
        var sky = File.ReadAllLines(calPath).Where(l => !l.StartsWith("{")).Select(l => l.Split(' ').Select(D).ToArray()).Where(v => v.Length == 5)
            .Select(v => (dir: new V(v[0], v[1], v[2]), sr: v[3], rad: v[4])).ToList();
        var irradiance = args.Any(a => a is "-I" or "-I+" or "+I");
        var output = new StringBuilder();
        if (!args.Any(a => a is "-h" or "-h-")) output.Append("#?RADIANCE\nrtrace ").Append(string.Join(" ", args)).Append("\nFORMAT=ascii\n\n");
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            var v = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(D).ToArray();
            if (v.Length < 6) continue;
            var n = new V(v[3], v[4], v[5]).Unit;
            var value = irradiance ? sky.Sum(p => p.rad * p.sr * Math.Max(0, p.dir * n)) : n.Z > 0 ? sky.OrderByDescending(p => p.dir * n).First().rad : 0;
            var s = value.ToString("0.000000e+00", Inv);
            output.Append(s).Append('\t').Append(s).Append('\t').Append(s).Append('\t').Append('\n');
        }
        Console.Out.Write(output.ToString());
        return 0;
    }
}

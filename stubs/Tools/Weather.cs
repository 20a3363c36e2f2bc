// Stand-in helpers for the EnergyPlus and Radiance stand-ins: the EPW weather file, the sun's position, the sky's patches.
using System.Globalization;

namespace Tools;

readonly struct V
{
    public readonly double X, Y, Z;
    public V(double x, double y, double z) { X = x; Y = y; Z = z; }
    public static V operator +(V a, V b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static V operator -(V a, V b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static V operator *(V a, double k) => new(a.X * k, a.Y * k, a.Z * k);
    public static double operator *(V a, V b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public V Cross(V b) => new(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
    public double Length => Math.Sqrt(this * this);
    public V Unit => this * (1 / Length);
}

/// <summary>Hourly weather of a year (8760 hours; Feb 29 dropped): x east, y north, z up; longitude east and time zone (h) as in EPW.</summary>
class Weather
{
    public double Lat, Lon, TimeZone;
    /// <summary>Day of the week of Jan 1, 0 = Sunday.</summary>
    public int FirstWeekday;
    public readonly List<int> Month = new(), Day = new(), Hour = new();
    public readonly List<double> DryBulb = new(), Wind = new(), Global = new(), Direct = new(), Diffuse = new();
    public static readonly int[] MonthDays = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    public static readonly string[] Weekdays = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

    static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>An EPW: 8 header lines (LOCATION: latitude 7, longitude 8, time zone 9; DATA PERIODS: first weekday 5), then per hour month 2, day 3, hour 4, dry bulb 7, global 14, direct normal 15, diffuse 16, wind speed 22 (1-based).</summary>
    public static Weather Read(string path)
    {
        var w = new Weather();
        var lines = File.ReadAllLines(path);
        var loc = lines[0].Split(',');
        if (loc[0] != "LOCATION" || loc.Length < 9) throw new InvalidDataException(path + " is not an EPW weather file");
        (w.Lat, w.Lon, w.TimeZone) = (D(loc[6]), D(loc[7]), D(loc[8]));
        var period = lines.Take(8).FirstOrDefault(l => l.StartsWith("DATA PERIODS", StringComparison.OrdinalIgnoreCase))?.Split(',');
        w.FirstWeekday = Math.Max(0, Array.FindIndex(Weekdays, d => period != null && period.Length > 4 && d.Equals(period[4].Trim(), StringComparison.OrdinalIgnoreCase)));
        foreach (var f in lines.Skip(8).Select(l => l.Split(',')).Where(f => f.Length > 21 && !(f[1] == "2" && f[2] == "29")))
            w.Add(int.Parse(f[1]), int.Parse(f[2]), int.Parse(f[3]), D(f[6]), D(f[13]), D(f[14]), D(f[15]), D(f[21]));
        if (w.Month.Count != 8760) throw new InvalidDataException($"{path}: {w.Month.Count} hours of weather, not 8760");
        return w;
    }

    void Add(int month, int day, int hour, double dry, double global, double direct, double diffuse, double wind)
    {
        Month.Add(month); Day.Add(day); Hour.Add(hour);
        DryBulb.Add(dry); Global.Add(global); Direct.Add(direct); Diffuse.Add(diffuse); Wind.Add(wind);
    }

    public static int DayOfYear(int month, int day) => MonthDays.Take(month - 1).Sum() + day;

    /// <summary>The direction to the sun in the middle of hour i (its values are the hour's means), null when it is below the horizon.</summary>
    public V? Sun(int i)
    {
        var n = DayOfYear(Month[i], Day[i]);
        var b = 2 * Math.PI * (n - 81) / 364;
        var eot = 9.87 * Math.Sin(2 * b) - 7.53 * Math.Cos(b) - 1.5 * Math.Sin(b);
        var solarTime = Hour[i] - 0.5 + (4 * (Lon - 15 * TimeZone) + eot) / 60;
        var w = (solarTime - 12) * 15 * Math.PI / 180;
        var d = 23.45 * Math.PI / 180 * Math.Sin(2 * Math.PI * (284 + n) / 365);
        var f = Lat * Math.PI / 180;
        var s = new V(-Math.Cos(d) * Math.Sin(w), Math.Sin(d) * Math.Cos(f) - Math.Cos(d) * Math.Sin(f) * Math.Cos(w), Math.Sin(f) * Math.Sin(d) + Math.Cos(f) * Math.Cos(d) * Math.Cos(w));
        return s.Z > 0 ? s : null;
    }

    /// <summary>The 145 Tregenza sky patches and the zenith cap: centre direction and solid angle (sr).</summary>
    public static readonly (V dir, double sr)[] Patches = MakePatches();

    static (V, double)[] MakePatches()
    {
        var counts = new[] { 30, 30, 24, 24, 18, 12, 6 };
        var list = new List<(V, double)>();
        double R(double deg) => deg * Math.PI / 180;
        for (var row = 0; row < counts.Length; row++)
            for (var k = 0; k < counts[row]; k++)
            {
                double alt = R(6 + 12 * row), az = 2 * Math.PI * k / counts[row];
                list.Add((new V(Math.Cos(alt) * Math.Sin(az), Math.Cos(alt) * Math.Cos(az), Math.Sin(alt)), 2 * Math.PI * (Math.Sin(R(12 * row + 12)) - Math.Sin(R(12 * row))) / counts[row]));
            }
        list.Add((new V(0, 0, 1), 2 * Math.PI * (1 - Math.Sin(R(84)))));
        return list.ToArray();
    }

    /// <summary>The patch holding a direction.</summary>
    public static int PatchOf(V d) => Enumerable.Range(0, Patches.Length).OrderByDescending(p => Patches[p].dir * d).First();
}

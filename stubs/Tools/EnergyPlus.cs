// Stand-in for EnergyPlus (energyplus.exe, started by epl-run.bat beside it): an hourly heat balance of the IDF's zones under the EPW's weather, written as .eso and .csv
// (a variable reported at the IDF's Timestep frequency holds its hour's value through the hour's timesteps).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Tools;

static class EnergyPlus
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>energyplus &lt;input.idf&gt; &lt;weather.epw&gt; &lt;output path without extension&gt;</summary>
    public static int Run(string[] args)
    {
        if (args.Length != 3) throw new ArgumentException("usage: energyplus <input.idf> <weather.epw> <output path without extension>");
        var idf = new Idf(File.ReadAllText(WinPath.In(args[0])));
        var weather = Weather.Read(WinPath.In(args[1]));
        var output = WinPath.Out(args[2] + ".eso");
        var series = new Simulation(idf, weather).Run();
        var timesteps = (int)Idf.N(idf.All("Timestep").FirstOrDefault() ?? new string[0], 1, 1);
        // Daily, RunPeriod and any frequency other than Monthly or Timestep are reported hourly
        // here, unlike EnergyPlus, which reports each at its own frequency.
        var vars = idf.All("Output:Variable").SelectMany(o => series.Where(s => s.name.Equals(o[2], StringComparison.OrdinalIgnoreCase) && (o[1] == "*" || o[1].Equals(s.key, StringComparison.OrdinalIgnoreCase)))
            .Select(s => (s.key, s.name, s.unit, s.sum, s.values, perHour: Idf.S(o, 3).ToLowerInvariant() switch { "monthly" => 0, "timestep" => timesteps, _ => 1 }))).ToList();
        WriteEso(output, weather, vars);
        WriteCsv(Path.ChangeExtension(output, ".csv"), weather, vars);
        Console.WriteLine("EnergyPlus Completed Successfully.");
        return 0;
    }

    static string F(double v) => v.ToString("0.######", Inv);

    /// <summary>The .eso layout: header, data dictionary, "End of Data Dictionary", time stamps (2 each timestep or hour, 4 monthly) each followed by "id,value" lines, "End of Data".</summary>
    static void WriteEso(string path, Weather w, List<(string key, string name, string unit, bool sum, double[] values, int perHour)> vars)
    {
        var sb = new StringBuilder();
        sb.Append("Program Version,EnergyPlus, Version 8.4.0 (stand-in), YMD=").Append(DateTime.Now.ToString("yyyy.MM.dd HH:mm", Inv)).Append('\n');
        sb.Append("1,5,Environment Title[],Latitude[deg],Longitude[deg],Time Zone[],Elevation[m]\n");
        sb.Append("2,8,Day of Simulation[],Month[],Day of Month[],DST Indicator[1=yes 0=no],Hour[],StartMinute[],EndMinute[],DayType\n");
        sb.Append("3,5,Cumulative Day of Simulation[],Month[],Day of Month[],DST Indicator[1=yes 0=no],DayType  ! When Daily Report Variables Requested\n");
        sb.Append("4,2,Cumulative Days of Simulation[],Month[]  ! When Monthly Report Variables Requested\n");
        sb.Append("5,1,Cumulative Days of Simulation[] ! When Run Period Report Variables Requested\n");
        for (var v = 0; v < vars.Count; v++)
            sb.Append(7 + v).Append(vars[v].perHour > 0 ? ",1," : ",9,").Append(vars[v].key.ToUpperInvariant()).Append(',').Append(vars[v].name).Append(" [").Append(vars[v].unit)
                .Append(vars[v].perHour > 1 ? "] !TimeStep\n" : vars[v].perHour == 1 ? "] !Hourly\n" : "] !Monthly [Value,Min,Day,Hour,Minute,Max,Day,Hour,Minute]\n");
        sb.Append("End of Data Dictionary\n");
        // The elevation is always written as 0 here, while EnergyPlus writes the site's elevation.
        sb.Append("1,RUN PERIOD 1,").Append(F(w.Lat)).Append(',').Append(F(w.Lon)).Append(',').Append(F(w.TimeZone)).Append(",0\n");
        // Each hour the timesteps' stamps, then the hour's.
        var perHour = vars.Select(v => v.perHour).Where(n => n > 0).Distinct().OrderByDescending(n => n).ToList();
        var monthStart = 0;
        // Always 8760 hours from the weather's first record, whatever RunPeriod the IDF holds,
        // while EnergyPlus simulates the run periods the IDF names.
        for (var i = 0; i < 8760; i++)
        {
            var day = Weather.DayOfYear(w.Month[i], w.Day[i]);
            foreach (var n in perHour)
                for (var k = 0; k < n; k++)
                {
                    sb.Append($"2,{day},{w.Month[i]},{w.Day[i]},0,{w.Hour[i]},{(60.0 * k / n).ToString("0.00", Inv)},{(60.0 * (k + 1) / n).ToString("0.00", Inv)},{Weather.Weekdays[(w.FirstWeekday + day - 1) % 7]}\n");
                    for (var v = 0; v < vars.Count; v++)
                        if (vars[v].perHour == n) sb.Append(7 + v).Append(',').Append(F(vars[v].values[i])).Append('\n');
                }
            if (i == 8759 || w.Month[i + 1] != w.Month[i])
            {
                if (vars.Any(v => v.perHour == 0))
                {
                    sb.Append($"4,{day},{w.Month[i]}\n");
                    for (var v = 0; v < vars.Count; v++)
                    {
                        if (vars[v].perHour > 0) continue;
                        var hours = Enumerable.Range(monthStart, i + 1 - monthStart).ToList();
                        var min = hours.OrderBy(h => vars[v].values[h]).First();
                        var max = hours.OrderByDescending(h => vars[v].values[h]).First();
                        sb.Append(7 + v).Append(',').Append(F(Month(vars[v], monthStart, i))).Append(',')
                            .Append($"{F(vars[v].values[min])},{w.Day[min]},{w.Hour[min]},0,{F(vars[v].values[max])},{w.Day[max]},{w.Hour[max]},0\n");
                    }
                }
                monthStart = i + 1;
            }
        }
        sb.Append("End of Data\n");
        File.WriteAllText(path, sb.ToString());
    }

    static double Month((string key, string name, string unit, bool sum, double[] values, int perHour) v, int from, int to)
    {
        var s = 0.0;
        for (var h = from; h <= to; h++) s += v.values[h];
        return v.sum ? s : s / (to - from + 1);
    }

    /// <summary>
    /// What ReadVarsESO makes of the .eso: "Date/Time,KEY:Name [unit](TimeStep|Hourly|Monthly),...", a row a timestep or an
    /// hour (hourly values on an hour's last timestep, monthly values on a month's last row) or a row a month.
    /// </summary>
    static void WriteCsv(string path, Weather w, List<(string key, string name, string unit, bool sum, double[] values, int perHour)> vars)
    {
        var sb = new StringBuilder("Date/Time");
        foreach (var v in vars) sb.Append(',').Append(v.key.ToUpperInvariant()).Append(':').Append(v.name).Append(" [").Append(v.unit).Append(v.perHour > 1 ? "](TimeStep)" : v.perHour == 1 ? "](Hourly)" : "](Monthly)");
        sb.Append('\n');
        var steps = Math.Max(1, vars.Select(v => v.perHour).DefaultIfEmpty(0).Max());
        var anyHourly = vars.Any(v => v.perHour > 0);
        var monthStart = 0;
        for (var i = 0; i < 8760; i++)
        {
            var monthEnd = i == 8759 || w.Month[i + 1] != w.Month[i];
            for (var k = 0; k < steps; k++)
            {
                var last = k == steps - 1;
                if (!anyHourly && !monthEnd) continue;
                var minutes = (w.Hour[i] - 1) * 60 + 60 * (k + 1) / steps;
                sb.Append(anyHourly ? $" {w.Month[i]:00}/{w.Day[i]:00}  {minutes / 60:00}:{minutes % 60:00}:00" : CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(w.Month[i]));
                foreach (var v in vars)
                    sb.Append(',').Append(v.perHour > 0 ? ((k + 1) * v.perHour % steps == 0 ? F(v.values[i]) : "") : monthEnd && last ? F(Month(v, monthStart, i)) : "");
                sb.Append('\n');
            }
            if (monthEnd) monthStart = i + 1;
        }
        File.WriteAllText(path, sb.ToString());
    }
}

/// <summary>IDF objects by type: comments ('!') dropped, fields split at ',' and objects at ';'.</summary>
class Idf
{
    readonly Dictionary<string, List<string[]>> objects = new(StringComparer.OrdinalIgnoreCase);

    public Idf(string text)
    {
        foreach (var o in Regex.Replace(text, "!.*", "").Split(';').Select(o => o.Split(',').Select(f => f.Trim()).ToArray()).Where(o => o[0] != ""))
        {
            if (!objects.TryGetValue(o[0], out var list)) objects[o[0]] = list = new();
            list.Add(o);
        }
    }

    public IEnumerable<string[]> All(string type) => objects.TryGetValue(type, out var l) ? l : Enumerable.Empty<string[]>();

    public string[] Find(string type, string name) => All(type).FirstOrDefault(o => o.Length > 1 && o[1].Equals(name, StringComparison.OrdinalIgnoreCase));

    public string[] Get(string type, string name) => Find(type, name) ?? throw new InvalidDataException($"{type} '{name}' not found");

    /// <summary>Field i as a number; missing, blank, autocalculate: the default.</summary>
    public static double N(string[] o, int i, double def = 0) =>
        i < o.Length && double.TryParse(o[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : def;

    public static string S(string[] o, int i) => i < o.Length ? o[i] : "";

    /// <summary>The polygon of the vertex count at field i and the x,y,z triples after it.</summary>
    public static List<V> Polygon(string[] o, int i) => Enumerable.Range(0, (int)N(o, i)).Select(k => new V(N(o, i + 1 + 3 * k), N(o, i + 2 + 3 * k), N(o, i + 3 + 3 * k))).ToList();
}

// Stand-in for the Daysim tools (epw2wea, radfiles2daysim, gen_dc, ds_illum, gen_directsunlight): one program that acts as the tool its file is named after.
using System.Globalization;

namespace Daysim
{
    static class Program
    {
        static readonly CultureInfo C = CultureInfo.InvariantCulture;
        // Sky patches in 12-degree altitude bands from the horizon up, and the zenith patch.
        static readonly int[] BandCount = { 30, 30, 24, 24, 18, 12, 6, 1 };
        static readonly List<(V d, double omega)> Sky = MakeSky();
        static string tool;

        static int Main(string[] args)
        {
            string path = typeof(Program).Assembly.Location;
            tool = Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1)).ToLowerInvariant();
            try
            {
                if (tool == "epw2wea") Epw2Wea(args[0], args[1]);
                else
                {
                    var h = new Header(args[0]);
                    if (tool == "radfiles2daysim") RadFiles(h);
                    else if (tool == "gen_dc") GenDc(h, args.Skip(1).ToList());
                    else if (tool == "ds_illum") Illuminance(h, false);
                    else if (tool == "gen_directsunlight") Illuminance(h, true);
                    else throw new InvalidOperationException("no such tool");
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(tool + ": " + e.Message);
                return 1;
            }
        }

        /// <summary>The .wea: site header, then "month day hour direct-normal diffuse-horizontal" per hour (W/m²).</summary>
        static void Epw2Wea(string epw, string wea)
        {
            var lines = File.ReadAllLines(epw);
            var loc = lines[0].Split(',');
            int n = 0;
            using (var w = new StreamWriter(wea))
            {
                w.WriteLine("place " + loc[1]);
                w.WriteLine("latitude " + loc[6]);
                // Daysim counts longitude and the time-zone meridian positive to the west.
                w.WriteLine("longitude " + (-double.Parse(loc[7], C)).ToString("0.###", C));
                w.WriteLine("time_zone " + (-15 * double.Parse(loc[8], C)).ToString("0.###", C));
                w.WriteLine("site_elevation " + loc[9]);
                w.WriteLine("weather_data_file_units 1");
                foreach (var f in lines.Skip(8).Select(l => l.Split(',')).Where(f => f.Length > 15))
                {
                    w.WriteLine(string.Format(C, "{0} {1} {2:0.000} {3:0} {4:0}", int.Parse(f[1]), int.Parse(f[2]),
                        double.Parse(f[3], C) - 0.5, double.Parse(f[14], C), double.Parse(f[15], C)));
                    n++;
                }
            }
            Console.WriteLine(tool + ": " + n + " hours written to " + wea);
        }

        /// <summary>Splits the source files into the material file (void modifiers) and the geometry file.</summary>
        static void RadFiles(Header h)
        {
            var src = h["radiance_source_files"].Split(',').Select(s => s.Trim()).ToList();
            var prims = src.Skip(1).Take(int.Parse(src[0])).SelectMany(f => Prim.Read(h.Resolve(f))).ToList();
            File.WriteAllLines(h.Resolve(h["material_file"]), prims.Where(p => p.Mod == "void").Select(p => p.Text));
            File.WriteAllLines(h.Resolve(h["geometry_file"]), prims.Where(p => p.Mod != "void").Select(p => p.Text));
        }

        /// <summary>
        /// -dif: per sensor, the share of each sky patch it sees (cos·solid angle/π), then the same
        /// for what it sees of obstructions and ground, times their mean reflectance. -dir: per
        /// sensor, 1 for each sky patch it sees. -paste: joins both into the coefficient file.
        /// </summary>
        static void GenDc(Header h, List<string> options)
        {
            string tmp = h.Dir("tmp_directory") + h["project_name"];
            if (options.Contains("-paste"))
            {
                var dir = File.ReadAllLines(tmp + "_dir.tmp");
                File.WriteAllLines(h.Resolve(h["static_system"].Split(' ')[0]), File.ReadAllLines(tmp + "_dif.tmp").Select((l, i) => l + " " + dir[i]));
                return;
            }
            bool direct = options.Contains("-dir");
            var geometry = Prim.Read(h.Resolve(h["geometry_file"])).ToList();
            var reflectance = Prim.Read(h.Resolve(h["material_file"])).Where(m => m.R.Length >= 3).ToDictionary(m => m.Id, m => 0.265 * m.R[0] + 0.670 * m.R[1] + 0.065 * m.R[2]);
            var used = geometry.Where(g => reflectance.ContainsKey(g.Mod)).Select(g => reflectance[g.Mod]).ToList();
            // Daysim's usual ground reflectance where the scene names no known material.
            double rho = used.Count > 0 ? used.Average() : 0.2;
            var triangles = geometry.Where(p => p.Type == "polygon").SelectMany(p => p.Triangles()).ToList();
            var sensors = ReadPts(h.Resolve(h["sensor_file"]));
            var lines = new List<string>();
            for (int i = 0; i < sensors.Count; i++)
            {
                Console.WriteLine(tool + ": sensor " + (i + 1) + " of " + sensors.Count);
                var (o, n) = sensors[i];
                // Sky visibility comes from this stub's own test of each patch centre against the
                // polygon primitives alone, with all reflected light folded into one mean
                // reflectance. Daysim's gen_dc instead computes its coefficients by Radiance ray
                // tracing with interreflections.
                var seen = Sky.Select(p => V.Dot(n, p.d) > 0 && !triangles.Any(t => Hit(o, p.d, t))).ToList();
                // The direct coefficients here are one 0-or-1 value for each of the 145 sky
                // patches, so every sun position inside a patch gets the same value. Daysim's
                // gen_dc instead computes direct coefficients for a set of representative sun
                // positions at the site.
                var values = direct
                    ? seen.Select(s => s ? 1.0 : 0)
                    : Sky.Select((p, k) => seen[k] ? Share(n, p.d, p.omega) : 0)
                        .Concat(Sky.Select((p, k) => rho * ((seen[k] ? 0 : Share(n, p.d, p.omega)) + Share(n, new V(p.d.X, p.d.Y, -p.d.Z), p.omega))));
                lines.Add(string.Join(" ", values.Select(v => v.ToString("0.######", C))));
            }
            File.WriteAllLines(tmp + (direct ? "_dir.tmp" : "_dif.tmp"), lines);
        }

        static double Share(V n, V d, double omega) => Math.Max(0, V.Dot(n, d)) * omega / Math.PI;

        /// <summary>
        /// Per hour of the weather file, each sensor's irradiance (lux with output_units 2) under a
        /// uniform sky: sun through the patch it stands in, sky, and light reflected from the
        /// ground and obstructions. gen_directsunlight writes the sun part alone. The values follow
        /// "month day hour" after two spaces, as the .ill readers expect.
        /// </summary>
        static void Illuminance(Header h, bool sunOnly)
        {
            var sensors = ReadPts(h.Resolve(h["sensor_file"]));
            var dc = File.ReadAllLines(h.Resolve(h["static_system"].Split(' ')[0]))
                .Select(l => l.Split(' ').Select(x => double.Parse(x, C)).ToArray()).ToList();
            if (dc.Count != sensors.Count) throw new InvalidDataException("the coefficient file does not match the sensors");
            // Each hour below lights every sky patch with the same diffuse horizontal value.
            // Daysim's ds_illum instead spreads sky brightness over the patches with the Perez
            // all-weather sky model.
            var sky = dc.Select(d => d.Take(145).Sum()).ToArray();
            var reflected = dc.Select(d => d.Skip(145).Take(145).Sum()).ToArray();
            double lat = h.Number("latitude"), lon = h.Number("longitude"), tz = h.Number("time_zone");
            double units = h.Number("output_units") == 2 ? 179 : 1;
            string target = h.Resolve(sunOnly ? h["direct_sunlight_file"] : h["static_system"].Split(' ')[1]);
            using (var w = new StreamWriter(target))
                foreach (var t in File.ReadLines(h.Resolve(h["wea_data_short_file"])).Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)))
                {
                    if (t.Length < 5 || !char.IsDigit(t[0][0])) continue;
                    int month = int.Parse(t[0]), day = int.Parse(t[1]);
                    double hour = double.Parse(t[2], C), dn = double.Parse(t[3], C), dh = double.Parse(t[4], C);
                    var (alt, az, sun) = Sun(lat, lon, tz, month, day, hour);
                    int patch = alt > 0 ? Patch(alt, az) : -1;
                    double global = dn * Math.Max(0, sun.Z) + dh;
                    w.Write(string.Format(C, "{0} {1} {2:0.000} ", month, day, hour));
                    for (int i = 0; i < sensors.Count; i++)
                    {
                        double direct = patch < 0 ? 0 : dn * Math.Max(0, V.Dot(sensors[i].n, sun)) * dc[i][290 + patch];
                        double value = sunOnly ? direct : direct + dh * sky[i] + global * reflected[i];
                        w.Write(" " + (value * units).ToString("0.##", C));
                    }
                    w.WriteLine();
                    Console.WriteLine(tool + ": " + month + " " + day + " " + hour.ToString("0.000", C));
                }
        }

        /// <summary>Sun altitude, azimuth (clockwise from north) and direction; longitude and meridian positive west.</summary>
        static (double alt, double az, V dir) Sun(double lat, double lon, double meridian, int month, int day, double hour)
        {
            int[] before = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334 };
            double g = 2 * Math.PI / 365 * (before[month - 1] + day - 1 + (hour - 12) / 24);
            double eqTime = 229.18 * (0.000075 + 0.001868 * Math.Cos(g) - 0.032077 * Math.Sin(g) - 0.014615 * Math.Cos(2 * g) - 0.040849 * Math.Sin(2 * g));
            double decl = 0.006918 - 0.399912 * Math.Cos(g) + 0.070257 * Math.Sin(g) - 0.006758 * Math.Cos(2 * g)
                          + 0.000907 * Math.Sin(2 * g) - 0.002697 * Math.Cos(3 * g) + 0.00148 * Math.Sin(3 * g);
            double solarHour = hour + eqTime / 60 + (meridian - lon) / 15;
            double ha = (solarHour - 12) * 15 * Math.PI / 180, phi = lat * Math.PI / 180;
            double alt = Math.Asin(Math.Sin(phi) * Math.Sin(decl) + Math.Cos(phi) * Math.Cos(decl) * Math.Cos(ha));
            double az = Math.Atan2(Math.Sin(ha), Math.Cos(ha) * Math.Sin(phi) - Math.Tan(decl) * Math.Cos(phi)) + Math.PI;
            return (alt * 180 / Math.PI, az * 180 / Math.PI % 360, new V(Math.Cos(alt) * Math.Sin(az), Math.Cos(alt) * Math.Cos(az), Math.Sin(alt)));
        }

        static List<(V d, double omega)> MakeSky()
        {
            var sky = new List<(V, double)>();
            for (int b = 0; b < BandCount.Length; b++)
            {
                double a1 = b * 12 * Math.PI / 180, a2 = Math.Min(90, (b + 1) * 12) * Math.PI / 180, alt = b == 7 ? Math.PI / 2 : (b + 0.5) * 12 * Math.PI / 180;
                for (int k = 0; k < BandCount[b]; k++)
                {
                    double az = (k + 0.5) * 2 * Math.PI / BandCount[b];
                    sky.Add((new V(Math.Cos(alt) * Math.Sin(az), Math.Cos(alt) * Math.Cos(az), Math.Sin(alt)), 2 * Math.PI / BandCount[b] * (Math.Sin(a2) - Math.Sin(a1))));
                }
            }
            return sky;
        }

        static int Patch(double alt, double az)
        {
            int b = Math.Min(7, (int)(alt / 12));
            return BandCount.Take(b).Sum() + (int)(az / 360 * BandCount[b]) % BandCount[b];
        }

        static List<(V p, V n)> ReadPts(string file) =>
            File.ReadAllLines(file).Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Where(t => t.Length >= 6)
                .Select(t => t.Select(x => double.Parse(x, C)).ToArray()).Select(v => (new V(v[0], v[1], v[2]), new V(v[3], v[4], v[5]))).ToList();

        /// <summary>Ray-triangle test (Möller-Trumbore) for hits in front of the origin.</summary>
        static bool Hit(V o, V d, V[] t)
        {
            V e1 = t[1] - t[0], e2 = t[2] - t[0], p = V.Cross(d, e2);
            double det = V.Dot(e1, p);
            if (Math.Abs(det) < 1e-12) return false;
            V s = o - t[0], q = V.Cross(s, e1);
            double u = V.Dot(s, p) / det, v = V.Dot(d, q) / det;
            return u >= 0 && v >= 0 && u + v <= 1 && V.Dot(e2, q) / det > 1e-6;
        }
    }

    /// <summary>The keys of a Daysim header file; file names are read against the project directory.</summary>
    class Header
    {
        readonly Dictionary<string, string> keys = new Dictionary<string, string>();

        public Header(string file)
        {
            foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#'))
            {
                int s = line.IndexOfAny(new[] { ' ', '\t' });
                if (s > 0) keys[line.Substring(0, s)] = line.Substring(s).Trim();
            }
        }

        public string this[string key] => keys.TryGetValue(key, out var v) ? v : throw new InvalidDataException("header key " + key + " is missing");

        public double Number(string key) => double.Parse(this[key], CultureInfo.InvariantCulture);

        public string Dir(string key) => this[key].EndsWith("\\") || this[key].EndsWith("/") ? this[key] : this[key] + "\\";

        public string Resolve(string name) => Path.IsPathRooted(name) || name.Length > 1 && name[1] == ':' ? name : Dir("project_directory") + name;
    }

    /// <summary>A Radiance primitive: modifier, type, identifier and its string, integer and real arguments.</summary>
    class Prim
    {
        public string Mod, Type, Id, Text;
        public double[] R;

        public static IEnumerable<Prim> Read(string file)
        {
            var tokens = File.ReadAllLines(file).Where(l => !l.TrimStart().StartsWith("#") && !l.TrimStart().StartsWith("!"))
                .SelectMany(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
            for (int i = 0; i < tokens.Count;)
            {
                int start = i;
                var p = new Prim { Mod = tokens[i], Type = tokens[i + 1], Id = tokens[i + 2] };
                i += 3;
                i += int.Parse(tokens[i]) + 1;
                i += int.Parse(tokens[i]) + 1;
                int reals = int.Parse(tokens[i]);
                p.R = tokens.GetRange(i + 1, reals).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                i += reals + 1;
                p.Text = string.Join(" ", tokens.GetRange(start, i - start));
                yield return p;
            }
        }

        public IEnumerable<V[]> Triangles()
        {
            var v = Enumerable.Range(0, R.Length / 3).Select(k => new V(R[3 * k], R[3 * k + 1], R[3 * k + 2])).ToList();
            return Enumerable.Range(1, Math.Max(0, v.Count - 2)).Select(k => new[] { v[0], v[k], v[k + 1] });
        }
    }

    struct V
    {
        public readonly double X, Y, Z;
        public V(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static V operator -(V a, V b) => new V(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static double Dot(V a, V b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static V Cross(V a, V b) => new V(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }
}

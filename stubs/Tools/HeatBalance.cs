// Stand-in for EnergyPlus: the hourly heat balance of the IDF's zones (surfaces, windows, internal gains, air flows, ideal loads to the thermostat setpoints).
namespace Tools;

/// <summary>A planar polygon: area and unit normal by Newell's rule (counter-clockwise seen from the front).</summary>
class Poly
{
    public readonly List<V> Pts;
    public readonly V N, Centroid;
    public readonly double Area;

    public Poly(List<V> pts)
    {
        Pts = pts;
        var s = new V(0, 0, 0);
        for (var k = 0; k < pts.Count; k++) s += pts[k].Cross(pts[(k + 1) % pts.Count]);
        Area = s.Length / 2;
        N = Area > 0 ? s.Unit : new V(0, 0, 1);
        Centroid = pts.Aggregate(new V(0, 0, 0), (a, p) => a + p) * (1.0 / Math.Max(1, pts.Count));
    }

    /// <summary>Whether the ray from o along d crosses the polygon.</summary>
    public bool Hit(V o, V d)
    {
        var den = d * N;
        if (Math.Abs(den) < 1e-12) return false;
        var t = (Pts[0] - o) * N / den;
        if (t <= 1e-9) return false;
        var q = o + d * t;
        var ax = Math.Abs(N.X) >= Math.Abs(N.Y) && Math.Abs(N.X) >= Math.Abs(N.Z) ? 0 : Math.Abs(N.Y) >= Math.Abs(N.Z) ? 1 : 2;
        (double, double) P(V p) => ax == 0 ? (p.Y, p.Z) : ax == 1 ? (p.X, p.Z) : (p.X, p.Y);
        var (qu, qv) = P(q);
        var inside = false;
        for (int k = 0, j = Pts.Count - 1; k < Pts.Count; j = k++)
        {
            var (ui, vi) = P(Pts[k]);
            var (uj, vj) = P(Pts[j]);
            if ((vi > qv) != (vj > qv) && qu < (uj - ui) * (qv - vi) / (vj - vi) + ui) inside = !inside;
        }
        return inside;
    }
}

class Simulation
{
    /// <summary>Air and water heat capacity (J/m3K), surface film resistances (m2K/W), outside heat transfer (W/m2K), ground reflectance, time step (s).</summary>
    const double AirRhoC = 1.2 * 1005, WaterRhoC = 1000 * 4186, InsideFilm = 0.13, OutsideFilm = 0.04, OutsideH = 25, GroundReflectance = 0.2, Dt = 3600;

    class Surf
    {
        public Poly P;
        public double A, U, Alpha, Shgc, SkyFactor;
        public bool Window, Sun;
        public string Bc, OtherName;
        public Zone Other;
    }

    class Zone
    {
        public string Name;
        public double Area, Volume, C, T = 20, TPrev;
        public readonly List<Surf> Surfs = new();
        public readonly double[] Heat = new double[8760], Cool = new double[8760], Lights = new double[8760], Equip = new double[8760], Solar = new double[8760], Top = new double[8760];
    }

    readonly Idf idf;
    readonly Weather w;
    readonly List<Poly> shading;
    readonly Dictionary<string, double[]> schedules = new(StringComparer.OrdinalIgnoreCase);

    public Simulation(Idf idf, Weather w)
    {
        this.idf = idf;
        this.w = w;
        shading = idf.All("Shading:Building:Detailed").Select(o => new Poly(Idf.Polygon(o, 3))).Where(p => p.Area > 0).ToList();
    }

    static bool Is(string a, string b) => a.Equals(b, StringComparison.OrdinalIgnoreCase);

    /// <summary>Hourly values of a Schedule:Constant, or of a Schedule:Year of Schedule:Week:Daily of Schedule:Day:Hourly.</summary>
    double[] Schedule(string name)
    {
        if (schedules.TryGetValue(name, out var v)) return v;
        v = new double[8760];
        if (idf.Find("Schedule:Constant", name) is string[] c)
            for (var i = 0; i < 8760; i++) v[i] = Idf.N(c, 3);
        else
        {
            // Only Schedule:Constant and Schedule:Year are read here, so any other schedule type
            // fails with "Schedule:Year not found", while EnergyPlus accepts types such as
            // Schedule:Compact and Schedule:File.
            var year = idf.Get("Schedule:Year", name);
            for (var i = 0; i < 8760; i++)
            {
                var md = w.Month[i] * 100 + w.Day[i];
                var k = 3;
                while (k + 4 < year.Length && !(md >= Idf.N(year, k + 1) * 100 + Idf.N(year, k + 2) && md <= Idf.N(year, k + 3) * 100 + Idf.N(year, k + 4))) k += 5;
                if (k + 4 >= year.Length) throw new InvalidDataException($"Schedule:Year '{name}' does not cover {w.Month[i]}/{w.Day[i]}");
                var weekday = (w.FirstWeekday + Weather.DayOfYear(w.Month[i], w.Day[i]) - 1) % 7;
                var day = idf.Get("Schedule:Day:Hourly", idf.Get("Schedule:Week:Daily", year[k])[2 + weekday]);
                v[i] = Idf.N(day, 2 + w.Hour[i]);
            }
        }
        return schedules[name] = v;
    }

    /// <summary>Opaque construction: U with the surface films (W/m2K), heat capacity (J/m2K), outer layer's solar absorptance.</summary>
    (double u, double cap, double alpha) Opaque(string name)
    {
        // Every layer must be a Material object here, so a construction with Material:NoMass or
        // Material:AirGap throws, while EnergyPlus accepts those layers.
        var layers = idf.Get("Construction", name).Skip(2).Select(l => idf.Get("Material", l)).ToList();
        // The films are fixed resistances for every tilt and hour here, while EnergyPlus computes
        // the inside and outside convection coefficients as the simulation runs.
        var r = layers.Sum(m => Idf.N(m, 3) / Idf.N(m, 4));
        return (1 / (InsideFilm + r + OutsideFilm), layers.Sum(m => Idf.N(m, 3) * Idf.N(m, 5) * Idf.N(m, 6)), layers.Count > 0 ? Idf.N(layers[0], 8, 0.7) : 0.7);
    }

    /// <summary>Irradiance on the surface (W/m2): direct sun unless a shading surface blocks it, the sky it sees, light reflected by the ground.</summary>
    double Incident(Surf s, int i, V? sun)
    {
        var n = s.P.N;
        // The ground reflectance is fixed at 0.2 here, and Site:GroundReflectance and the
        // surface's view factor to ground are not read, while EnergyPlus uses them when they are
        // given.
        var e = w.Diffuse[i] * s.SkyFactor + w.Global[i] * GroundReflectance * (1 - n.Z) / 2;
        if (sun is V d && d * n > 0 && !Blocked(s, d)) e += w.Direct[i] * (d * n);
        return e;
    }

    /// <summary>
    /// Only Shading:Building:Detailed casts shadows here, while EnergyPlus also shades with the
    /// building's own surfaces and with site and zone shading objects.
    /// </summary>
    bool Blocked(Surf s, V d) => shading.Any(p => p.Hit(s.P.Centroid + s.P.N * 0.01, d));

    /// <summary>The isotropic sky's share reaching the surface, (1 + cos tilt) / 2 when nothing shades it.</summary>
    double SkyFactor(Surf s)
    {
        double all = 0, seen = 0;
        foreach (var (dir, sr) in Weather.Patches)
        {
            var c = dir * s.P.N;
            if (c <= 0) continue;
            all += sr * c;
            if (!Blocked(s, dir)) seen += sr * c;
        }
        return all > 0 ? (1 + s.P.N.Z) / 2 * seen / all : 0;
    }

    /// <summary>The design level of People, Lights, ElectricEquipment from the method at field m and the three values after it.</summary>
    static double Design(string[] o, int m, double area, double people) => Idf.S(o, m).ToLowerInvariant() switch
    {
        "people/area" or "watts/area" => Idf.N(o, m + 2) * area,
        "area/person" => area / Idf.N(o, m + 3, double.PositiveInfinity),
        "watts/person" => Idf.N(o, m + 3) * people,
        _ => Idf.N(o, m + 1)
    };

    public List<(string key, string name, string unit, bool sum, double[] values)> Run()
    {
        // The zone's origin, multiplier and relative north are not read here, while EnergyPlus
        // applies them to the zone's geometry and loads.
        var zones = idf.All("Zone").Select(o => new Zone { Name = o[1], Volume = Idf.N(o, 9, double.NaN) }).ToList();
        Zone ZoneOf(string name) => zones.FirstOrDefault(z => Is(z.Name, name)) ?? throw new InvalidDataException($"Zone '{name}' not found");
        var surfaces = new Dictionary<string, (Surf s, Zone z)>(StringComparer.OrdinalIgnoreCase);
        foreach (var o in idf.All("BuildingSurface:Detailed"))
        {
            var z = ZoneOf(o[4]);
            var (u, cap, alpha) = Opaque(o[3]);
            var p = new Poly(Idf.Polygon(o, 10));
            var s = new Surf { P = p, A = p.Area, U = u, Alpha = alpha, Bc = o[5].ToLowerInvariant(), OtherName = Idf.S(o, 6), Sun = Is(Idf.S(o, 7), "SunExposed") };
            z.Surfs.Add(s);
            z.C += cap * p.Area / 2;
            if (Is(o[2], "Floor")) z.Area += p.Area;
            surfaces[o[1]] = (s, z);
        }
        foreach (var o in idf.All("FenestrationSurface:Detailed"))
        {
            if (!surfaces.TryGetValue(o[4], out var b)) throw new InvalidDataException($"Building surface '{o[4]}' not found");
            var glass = idf.Get("WindowMaterial:SimpleGlazingSystem", idf.Get("Construction", o[3])[2]);
            var p = new Poly(Idf.Polygon(o, 10));
            var area = p.Area * Idf.N(o, 9, 1);
            b.s.A -= area;
            b.z.Surfs.Add(new Surf { P = p, A = area, U = Idf.N(glass, 2), Shgc = Idf.N(glass, 3), Window = true, Bc = b.s.Bc, Sun = b.s.Sun });
        }
        foreach (var z in zones)
        {
            if (double.IsNaN(z.Volume)) z.Volume = Math.Abs(z.Surfs.Where(s => !s.Window).Sum(s => s.P.Centroid * s.P.N * s.P.Area)) / 3;
            z.C += AirRhoC * z.Volume;
            foreach (var s in z.Surfs)
            {
                s.Other = s.Bc == "surface" && surfaces.TryGetValue(s.OtherName, out var other) ? other.z : s.Bc == "zone" ? ZoneOf(s.OtherName) : null;
                if (s.Bc == "outdoors" && s.Sun) s.SkyFactor = SkyFactor(s);
            }
        }
        foreach (var o in idf.All("InternalMass")) ZoneOf(o[3]).C += Opaque(o[2]).cap * Idf.N(o, 4);
        var ground = idf.All("Site:GroundTemperature:BuildingSurface").FirstOrDefault() ?? new string[0];

        // Per zone and hour: gains (W), air flows to outside (m3/s), the ideal loads' setpoints (NaN: off).
        var gains = zones.ToDictionary(z => z, z => new double[8760]);
        var flows = zones.ToDictionary(z => z, z => new double[8760]);
        var heatSet = zones.ToDictionary(z => z, z => Enumerable.Repeat(double.NaN, 8760).ToArray());
        var coolSet = zones.ToDictionary(z => z, z => Enumerable.Repeat(double.NaN, 8760).ToArray());
        var people = zones.ToDictionary(z => z, z => new double[8760]);
        foreach (var o in idf.All("People"))
        {
            var z = ZoneOf(o[2]);
            double[] f = Schedule(o[3]), act = Schedule(o[10]);
            var n = Design(o, 4, z.Area, 0);
            for (var i = 0; i < 8760; i++)
            {
                people[z][i] += n * f[i];
                // A blank sensible heat fraction counts the whole activity level as sensible gain
                // here, while EnergyPlus autocalculates the fraction from the activity and the
                // zone temperature.
                gains[z][i] += n * f[i] * act[i] * Idf.N(o, 9, 1);
            }
        }
        double Designed(Zone z) => idf.All("People").Where(o => Is(o[2], z.Name)).Sum(o => Design(o, 4, z.Area, 0));
        foreach (var o in idf.All("Lights"))
        {
            var z = ZoneOf(o[2]);
            var f = Schedule(o[3]);
            var watts = Design(o, 4, z.Area, Designed(z));
            for (var i = 0; i < 8760; i++)
            {
                gains[z][i] += watts * f[i];
                z.Lights[i] += watts * f[i] * Dt;
            }
        }
        foreach (var o in idf.All("ElectricEquipment"))
        {
            var z = ZoneOf(o[2]);
            var f = Schedule(o[3]);
            var watts = Design(o, 4, z.Area, Designed(z));
            for (var i = 0; i < 8760; i++)
            {
                gains[z][i] += watts * f[i] * (1 - Idf.N(o, 8) - Idf.N(o, 10));
                z.Equip[i] += watts * f[i] * Dt;
            }
        }
        // Infiltration and ventilation: design flow x schedule x (A + B |dT| + C wind + D wind^2), dT from the hour before.
        var airFlows = idf.All("ZoneInfiltration:DesignFlowRate").Select(o => (o, coef: 9)).Concat(idf.All("ZoneVentilation:DesignFlowRate").Select(o => (o, coef: 12))).ToList();
        foreach (var o in idf.All("HVACTemplate:Zone:IdealLoadsAirSystem"))
        {
            var z = ZoneOf(o[1]);
            var t = idf.Get("HVACTemplate:Thermostat", o[2]);
            double[] One(string s) => s == "" ? Enumerable.Repeat(1.0, 8760).ToArray() : Schedule(s);
            double[] sys = One(Idf.S(o, 3)), ha = One(Idf.S(o, 14)), ca = One(Idf.S(o, 15));
            double[] hs = Idf.S(t, 2) != "" ? Schedule(t[2]) : Enumerable.Repeat(Idf.N(t, 3, double.NaN), 8760).ToArray();
            double[] cs = Idf.S(t, 4) != "" ? Schedule(t[4]) : Enumerable.Repeat(Idf.N(t, 5, double.NaN), 8760).ToArray();
            // Any outdoor air method other than None sums all three flows here, and the heating
            // and cooling limits are not read, while EnergyPlus uses only the flow that the chosen
            // method names and caps the loads when limits are set.
            var oa = Is(Idf.S(o, 21), "None") ? 0 : 1;
            for (var i = 0; i < 8760; i++)
            {
                if (sys[i] <= 0) continue;
                if (ha[i] > 0) heatSet[z][i] = hs[i];
                if (ca[i] > 0) coolSet[z][i] = cs[i];
                flows[z][i] += oa * (Idf.N(o, 22) * people[z][i] + Idf.N(o, 23) * z.Area + Idf.N(o, 24));
            }
        }

        for (var i = 0; i < 8760; i++)
        {
            var sun = w.Sun(i);
            var to = w.DryBulb[i];
            var tg = Idf.N(ground, w.Month[i], 18);
            foreach (var z in zones) z.TPrev = z.T;
            foreach (var z in zones)
            {
                // One air node per zone is balanced once an hour here, with the surfaces' mass
                // lumped into C, while EnergyPlus runs surface heat balances with conduction
                // transfer functions at the IDF's timestep.
                double a = z.C / Dt, b = z.C / Dt * z.TPrev;
                var others = new double[z.Surfs.Count];
                for (var k = 0; k < z.Surfs.Count; k++)
                {
                    var s = z.Surfs[k];
                    var e = s.Bc == "outdoors" && s.Sun ? Incident(s, i, sun) : 0;
                    others[k] = s.Bc switch
                    {
                        "outdoors" => to + (s.Window ? 0 : s.Alpha * e / OutsideH),
                        "ground" => tg,
                        _ => s.Other?.TPrev ?? double.NaN
                    };
                    if (s.Window && e > 0)
                    {
                        b += s.Shgc * e * s.A;
                        z.Solar[i] += s.Shgc * e * s.A * Dt;
                    }
                    if (double.IsNaN(others[k])) continue;
                    a += s.U * s.A;
                    b += s.U * s.A * others[k];
                }
                var flow = flows[z][i];
                foreach (var (o, c) in airFlows.Where(f => Is(f.o[2], z.Name)))
                {
                    var design = Idf.S(o, 4).ToLowerInvariant() switch
                    {
                        "flow/area" => Idf.N(o, 6) * z.Area,
                        "flow/person" => Idf.N(o, 7) * Designed(z),
                        "flow/exteriorarea" or "flow/exteriorwallarea" => Idf.N(o, 7) * z.Surfs.Where(s => s.Bc == "outdoors").Sum(s => s.A),
                        "airchanges/hour" => Idf.N(o, 8) * z.Volume / 3600,
                        _ => Idf.N(o, 5)
                    };
                    var ws = w.Wind[i];
                    // The ventilation object's temperature limits and fan fields are not read
                    // here, while EnergyPlus stops ventilation outside the limits the object sets.
                    flow += design * Schedule(o[3])[i] * (Idf.N(o, c, 1) + Idf.N(o, c + 1) * Math.Abs(z.TPrev - to) + Idf.N(o, c + 2) * ws + Idf.N(o, c + 3) * ws * ws);
                }
                a += AirRhoC * flow;
                b += AirRhoC * flow * to + gains[z][i];
                var t = b / a;
                if (t < heatSet[z][i])
                {
                    t = heatSet[z][i];
                    z.Heat[i] = (a * t - b) * Dt;
                }
                else if (t > coolSet[z][i])
                {
                    t = coolSet[z][i];
                    z.Cool[i] = (b - a * t) * Dt;
                }
                z.T = t;
                // Operative: the mean of the air and of the inside surfaces, each surface warmed or cooled by what crosses it.
                var area = z.Surfs.Sum(s => s.A);
                var mrt = area > 0 ? Enumerable.Range(0, z.Surfs.Count).Sum(k => z.Surfs[k].A * (double.IsNaN(others[k]) ? t : t - z.Surfs[k].U * (t - others[k]) * InsideFilm)) / area : t;
                z.Top[i] = (t + mrt) / 2;
            }
        }

        var series = new List<(string key, string name, string unit, bool sum, double[] values)>();
        foreach (var z in zones)
        {
            series.Add((z.Name + " IDEAL LOADS AIR", "Zone Ideal Loads Supply Air Total Heating Energy", "J", true, z.Heat));
            series.Add((z.Name + " IDEAL LOADS AIR", "Zone Ideal Loads Supply Air Total Cooling Energy", "J", true, z.Cool));
            series.Add((z.Name, "Zone Lights Electric Energy", "J", true, z.Lights));
            series.Add((z.Name, "Zone Electric Equipment Electric Energy", "J", true, z.Equip));
            series.Add((z.Name, "Zone Windows Total Transmitted Solar Radiation Energy", "J", true, z.Solar));
            series.Add((z.Name, "Zone Operative Temperature", "C", false, z.Top));
        }
        foreach (var o in idf.All("WaterUse:Equipment"))
        {
            // A blank cold water schedule gives 10 °C here, while EnergyPlus uses the water mains
            // temperature.
            double[] f = Schedule(o[4]), target = Schedule(Idf.S(o, 5) != "" ? o[5] : o[6]), cold = Idf.S(o, 7) != "" ? Schedule(o[7]) : Enumerable.Repeat(10.0, 8760).ToArray();
            series.Add((o[1], "Water Use Equipment Heating Energy", "J", true, Enumerable.Range(0, 8760).Select(i => WaterRhoC * Idf.N(o, 3) * f[i] * Math.Max(0, target[i] - cold[i]) * Dt).ToArray()));
        }
        return series;
    }
}

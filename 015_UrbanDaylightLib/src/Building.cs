using System.Globalization;
using System.IO;
using System.Threading;
using Rhino;
using Rhino.Geometry;
using UrbanDaylightLib.Extensions;

namespace UrbanDaylightLib
{
    /// <summary>
    /// A facade sensor on a floor's edge at workplane height. It stands for a strip of facade
    /// width wide, glazed to the share WWR.
    /// </summary>
    public class AfSensor
    {
        public Point3d node;
        public Vector3d normal;
        public double edg_lenght;
        public double edg_at;
        public double width;
        public double WWR { get; set; }
        // Facade irradiance per simulated hour, taken from the envelope face the sensor lies on.
        public double[] rad;

        internal AfSensor Copy() => (AfSensor)MemberwiseClone();
    }

    /// <summary>One storey: the plate cut at workplane height, its sensor mesh and its facade sensors.</summary>
    public class Floor
    {
        public Brep Plate;
        public double F2FDistReal;
        public Mesh FloorMesh;
        public Sensor[] vi_sensors;
        public List<AfSensor> af_sensors = new List<AfSensor>();
        public double Area;
        // Per floor sensor: daylight autonomy and continuous daylight autonomy; then the floor values.
        public double[] DA, CDA;
        public double SDA, CDAavg;
        internal double[][] vi_ill;
        internal List<(int af, double weight)>[] vi_links;

        internal Floor Copy()
        {
            var copy = (Floor)MemberwiseClone();
            copy.af_sensors = af_sensors.Select(a => a.Copy()).ToList();
            copy.DA = (double[])DA.Clone();
            copy.CDA = (double[])CDA.Clone();
            return copy;
        }
    }

    /// <summary>
    /// A building to simulate: its envelope mesh with sensors for Daysim, and its floors, whose
    /// illuminance comes from the facade values through the impulse data.
    /// </summary>
    public class Building : ISensorCuller, IDisposable
    {
        internal const double WorkplaneHeight = 0.85;
        const double SensorOffset = 0.01;
        // lm/W: Radiance's luminous efficacy, turning the facade irradiance into illuminance.
        const double Efficacy = 179;

        public readonly Guid ID;
        public int Index { get; set; }
        public string THE_ID { get; set; }
        public SolverSettings solvSet { get; set; }
        public BuildingSettings Settings { get; }
        public Brep Envelope;
        public Mesh EnvMeshSimple;
        public Mesh EnvMesh;
        public Sensor[] EnvSensors;
        // 1 for each envelope sensor that goes to Daysim, 0 for a culled one.
        public int[] EnvCullList;
        public double[][] EnvILL;
        public double[] EnvAccuRad;
        public int[] OCC;
        public List<Floor> Floors = new List<Floor>();
        public string WorkDir;
        readonly double tolerance;
        LuxData impulse;
        int hourStart;

        public Building(Brep envelope, BuildingSettings settings, double tol, CancellationToken ct)
            : this(envelope, settings, Guid.NewGuid(), tol, ct) { }

        public Building(Brep envelope, BuildingSettings settings, Guid id, double tol, CancellationToken ct)
        {
            Envelope = envelope;
            Settings = settings;
            ID = id;
            THE_ID = id.ToString();
            tolerance = tol;
            EnvMeshSimple = envelope.CreateMesh(settings.MeshingRadianceFile);
            EnvMesh = envelope.CreateMesh(settings.EnvelopeMeshing);
            EnvSensors = UD_GeoProcessing.genFaceSensors(EnvMesh);
            foreach (var s in EnvSensors) s.node += s.normal * SensorOffset;
            EnvCullList = Enumerable.Repeat(1, EnvSensors.Length).ToArray();
            EnvAccuRad = new double[EnvSensors.Length];

            var box = envelope.GetBoundingBox(true);
            double f2f = UD_GeoProcessing.getRealLen(box.Max.Z - box.Min.Z, settings.F2F, settings.F2FSTRICT);
            foreach (var plate in UD_GeoProcessing.HorizontalCut_Brep(envelope, f2f, WorkplaneHeight, tol))
            {
                ct.ThrowIfCancellationRequested();
                Floors.Add(BuildFloor(plate, f2f));
            }
        }

        /// <summary>
        /// A copy whose floors hold their own facade sensors and results, so a facade component
        /// sets window ratios without changing the building it was handed.
        /// </summary>
        public Building Copy()
        {
            var copy = (Building)MemberwiseClone();
            copy.Floors = Floors.Select(f => f.Copy()).ToList();
            return copy;
        }

        public string ProjectName => "Env" + Index;
        public string HeaPath => WorkDir + @"\" + ProjectName + ".hea";

        Floor BuildFloor(Brep plate, double f2f)
        {
            var floor = new Floor { Plate = plate, F2FDistReal = f2f, FloorMesh = plate.CreateMesh(Settings.FLRR) };
            floor.vi_sensors = UD_GeoProcessing.genFaceSensors(floor.FloorMesh);
            foreach (var s in floor.vi_sensors) s.normal = Vector3d.ZAxis;
            floor.Area = floor.vi_sensors.Sum(s => s.area);
            floor.DA = new double[floor.vi_sensors.Length];
            floor.CDA = new double[floor.vi_sensors.Length];

            foreach (var edge in plate.DuplicateEdgeCurves(true))
            {
                Vector3d dir = edge.PointAtEnd - edge.PointAtStart;
                double len = dir.Length;
                dir.Unitize();
                var normal = Vector3d.CrossProduct(dir, Vector3d.ZAxis);
                if (Envelope.IsPointInside(edge.PointAtStart + dir * (len / 2) + normal * 0.05, tolerance, true)) normal.Reverse();
                int count = Settings.EnvelopeMeshing > 0 ? Math.Max(1, (int)Math.Ceiling(len / Settings.EnvelopeMeshing - 1e-9)) : 1;
                for (int k = 0; k < count; k++)
                {
                    double at = (k + 0.5) * len / count;
                    floor.af_sensors.Add(new AfSensor
                    {
                        node = edge.PointAtStart + dir * at, normal = normal, edg_lenght = len, edg_at = at,
                        width = len / count, WWR = OrientationWWR(normal)
                    });
                }
            }
            return floor;
        }

        /// <summary>The ratio of the quarter the normal faces: north is +Y, east +X.</summary>
        double OrientationWWR(Vector3d n)
        {
            double az = (Math.Atan2(n.X, n.Y) * 180 / Math.PI + 360) % 360;
            return az < 45 || az >= 315 ? Settings.WWRN : az < 135 ? Settings.WWRE : az < 225 ? Settings.WWRS : Settings.WWRW;
        }

        public Guid SourceId => ID;

        public bool HasIntersectingBoundingBox(BoundingBox box) =>
            BoundingBox.Intersection(Envelope.GetBoundingBox(true), box).IsValid;

        public bool ShouldCull(Point3d point) => Envelope.IsPointInside(point, tolerance, false);

        public void PrepareDirectory(string projectPath)
        {
            WorkDir = projectPath + @"\" + THE_ID;
            Directory.CreateDirectory(WorkDir);
        }

        /// <summary>Culls the envelope sensors inside other buildings or inside the blockage.</summary>
        public void cullListEnvSensors(IEnumerable<ISensorCuller> cullers, IEnumerable<Brep> blockage, CancellationToken ct)
        {
            var box = Envelope.GetBoundingBox(true);
            box.Inflate(0.1, 0.1, 0.1);
            var near = cullers.Where(c => c.SourceId != ID && c.HasIntersectingBoundingBox(box)).ToList();
            var blocks = blockage.Where(b => b != null && BoundingBox.Intersection(b.GetBoundingBox(true), box).IsValid).ToList();
            for (int i = 0; i < EnvSensors.Length; i++)
            {
                ct.ThrowIfCancellationRequested();
                var p = EnvSensors[i].node;
                EnvCullList[i] = near.Any(c => c.ShouldCull(p)) || blocks.Any(b => b.IsPointInside(p, tolerance, false)) ? 0 : 1;
            }
        }

        public void writeEnvPTS(string dir) =>
            RadianceFileProcessing.writePTS(dir + @"\" + ProjectName + ".pts",
                EnvSensors.Select(s => s.node).ToArray(), EnvSensors.Select(s => s.normal).ToArray(), EnvCullList);

        /// <summary>
        /// Writes the Daysim header of this building's run. It names the weather file copied into the
        /// building folder and copies that file's site lines.
        /// </summary>
        public void WriteHeaFile(SolverSettings settings)
        {
            var c = CultureInfo.InvariantCulture;
            string dir = Path.GetFullPath(WorkDir) + @"\";
            string wea = Path.GetFileNameWithoutExtension(settings.EPWPATH) + ".wea";
            var lines = new List<string>
            {
                "project_name " + ProjectName,
                "project_directory " + dir,
                "bin_directory " + settings.DaysimBinDir + @"\",
                "tmp_directory " + dir
            };
            lines.AddRange(File.ReadLines(dir + wea).Take(6));
            lines.AddRange(new[]
            {
                "time_step 60", "wea_data_short_file " + wea, "wea_data_short_file_units 1",
                "lower_direct_threshold 2", "lower_diffuse_threshold 2", "output_units 1",
                "material_file scene_material_daysim.rad", "geometry_file scene_daysim.rad",
                "radiance_source_files 2, " + Path.GetFullPath(settings.MaterialLibPath) + ", " + dir + "scene.rad",
                "sensor_file " + ProjectName + ".pts",
                "ab " + settings.AB, "ad " + settings.AD, "as " + settings.AS, "ar " + settings.AR, "aa " + settings.AA.ToString(c),
                "lr 6", "st 0.15", "sj 1", "lw 0.004", "dj 0", "ds 0.2", "dr 2", "dp 512",
                "static_system " + ProjectName + ".dc " + ProjectName + ".ill",
                "direct_sunlight_file " + ProjectName + ".dir"
            });
            File.WriteAllLines(HeaPath, lines);
        }

        /// <summary>Writes the floor sensors, so a full Daysim run can check the impulse results.</summary>
        public void write_vi_pts_for_validation() =>
            RadianceFileProcessing.writePTS(WorkDir + @"\Building" + Index + ".pts", Floors.SelectMany(f => f.vi_sensors).ToList());

        /// <summary>
        /// Loads the first impulse file (Lux.SaveProcData format) of impulseDir and sums its grids
        /// into one response scaled to a peak of 1.
        /// </summary>
        public void LoadFloorIllumDicts(string impulseDir)
        {
            var lux = new Lux();
            lux.LoadProcData(Directory.GetFiles(impulseDir, "*.bin").OrderBy(f => f).First());
            impulse = null;
            foreach (var grid in lux.dat.Values)
                if (impulse == null) impulse = new LuxData(grid);
                else impulse.Add(grid);
            impulse.Scale(1.0 / impulse.Maxv());
        }

        /// <summary>
        /// Reads hours start..stop of the Daysim results into EnvILL, one row per envelope sensor;
        /// culled sensors stay 0. A missing or short file throws if throwOnError, else is logged.
        /// </summary>
        public void loadEnvILLfromILL(int start, int stop, bool throwOnError)
        {
            EnvILL = EnvSensors.Select(_ => new double[stop - start]).ToArray();
            try
            {
                var rows = RadianceFileProcessing.loadILL(WorkDir + @"\" + ProjectName + ".ill", start, stop);
                for (int i = 0, k = 0; i < EnvSensors.Length; i++)
                {
                    if (EnvCullList[i] != 1) continue;
                    for (int h = 0; h < rows.Length; h++) EnvILL[i][h] = rows[h][k];
                    k++;
                }
            }
            catch (Exception e) when (!throwOnError)
            {
                RhinoApp.WriteLine("UD daylight: reading the results of building " + THE_ID + " failed: " + e.Message);
            }
        }

        /// <summary>Envelope radiation summed over the hours, in kWh/m².</summary>
        public void CalcAccuEnvRad() => EnvAccuRad = EnvILL.Select(r => r.Sum() / 1000).ToArray();

        /// <summary>Occupied hours: the sun-up hours of the weather file for "SUN", else the schedule csv.</summary>
        public void setOCCschedule() =>
            OCC = Settings.SchedulePath == "SUN"
                ? UD_HourCounting.outdoor_genDLSCHEDULE(solvSet.WeaPath).ToArray()
                : RadianceFileProcessing.loadDAYSIMOCC(Settings.SchedulePath);

        /// <summary>Gives each facade sensor the values of the envelope face it lies on.</summary>
        public void translateEnv2AFRadFaceLookup(int start, int stop)
        {
            foreach (var af in Floors.SelectMany(f => f.af_sensors))
            {
                var mp = EnvMesh.ClosestMeshPoint(af.node, 0.5);
                af.rad = mp == null ? new double[stop - start] : EnvILL[mp.FaceIndex];
            }
        }

        /// <summary>
        /// Links every floor sensor to the facade sensors whose impulse grid reaches it: the sensor's
        /// offset along the facade and its depth behind it give the response, weighted by glazing.
        /// </summary>
        public void buildVIsensors2(int start, int stop)
        {
            hourStart = start;
            foreach (var floor in Floors)
            {
                floor.vi_ill = floor.vi_sensors.Select(_ => new double[stop - start]).ToArray();
                floor.vi_links = floor.vi_sensors.Select(s => floor.af_sensors.Select((a, k) =>
                    {
                        Vector3d d = s.node - a.node;
                        var along = Vector3d.CrossProduct(a.normal, Vector3d.ZAxis);
                        return (af: k, weight: -(d * a.normal) > 0 ? impulse.xyz_inter_ideal_AFinLUX(a.WWR * a.width, d * along, -(d * a.normal)) : 0);
                    }).Where(l => l.weight > 0).ToList()).ToArray();
            }
        }

        /// <summary>
        /// Sums each floor sensor's hourly illuminance from the facade values, with blinds lowered
        /// above BlindThreshold, then its (continuous) daylight autonomy over the occupied hours and
        /// the floor's area-weighted cDA and sDA (share of area daylit at least half the time).
        /// </summary>
        public void SolveImpulse(Func<bool> isCancelled, Action progress)
        {
            foreach (var floor in Floors)
            {
                for (int i = 0; i < floor.vi_sensors.Length; i++)
                {
                    if (isCancelled()) throw new OperationCanceledException();
                    var ill = floor.vi_ill[i];
                    foreach (var (af, weight) in floor.vi_links[i])
                    {
                        var rad = floor.af_sensors[af].rad;
                        for (int h = 0; h < ill.Length; h++)
                        {
                            double lux = rad[h] * Efficacy;
                            ill[h] += weight * (lux > Settings.BlindThreshold ? lux * Settings.BlindShadingCoefficient : lux);
                        }
                    }
                    int occupied = 0, daylit = 0;
                    double partial = 0;
                    for (int h = 0; h < ill.Length; h++)
                    {
                        if (OCC[hourStart + h] <= 0) continue;
                        occupied++;
                        if (ill[h] >= Settings.LUXTARGET) daylit++;
                        partial += Math.Min(ill[h] / Settings.LUXTARGET, 1);
                    }
                    floor.DA[i] = (double)daylit / occupied;
                    floor.CDA[i] = partial / occupied;
                }
                floor.CDAavg = floor.vi_sensors.Select((s, i) => s.area * floor.CDA[i]).Sum() / floor.Area;
                floor.SDA = floor.vi_sensors.Where((s, i) => floor.DA[i] >= 0.5).Sum(s => s.area) / floor.Area;
                progress();
            }
        }

        public void colorAllFlrMeshes()
        {
            foreach (var floor in Floors) UD_GeoProcessing.ColorMeshFaces2(floor.FloorMesh, floor.CDA, 1.0);
        }

        public void Dispose()
        {
            EnvMesh.Dispose();
            EnvMeshSimple.Dispose();
            foreach (var floor in Floors) floor.FloorMesh.Dispose();
        }
    }
}

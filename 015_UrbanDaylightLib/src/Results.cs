using Rhino.Geometry;

namespace UrbanDaylightLib
{
    /// <summary>The results of one run, as written to the .udx file.</summary>
    public class SimulationResult
    {
        public List<BuildingResults> BuildingResults { get; set; } = new List<BuildingResults>();
        public SolverSettings SolverSettings { get; set; }

        public string XMLify() => XmlText.Write(this);
        public static SimulationResult FromXml(string xml) => XmlText.Read<SimulationResult>(xml);
    }

    /// <summary>A mesh kept as plain lists, with the sensor point of each face, so it goes to XML.</summary>
    public class SensorMesh
    {
        public List<Point3d> Vertices = new List<Point3d>();
        public List<int[]> Faces = new List<int[]>();
        public List<Point3d> Sensors = new List<Point3d>();

        public SensorMesh() { }

        public SensorMesh(Mesh m, IEnumerable<Point3d> sensors)
        {
            Vertices = m.Vertices.Select(v => (Point3d)v).ToList();
            Faces = m.Faces.Select(f => f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C }).ToList();
            Sensors = sensors.ToList();
        }

        public Mesh toMesh()
        {
            var m = new Mesh();
            foreach (var v in Vertices) m.Vertices.Add(v);
            foreach (var f in Faces)
                if (f.Length == 4) m.Faces.AddFace(f[0], f[1], f[2], f[3]);
                else m.Faces.AddFace(f[0], f[1], f[2]);
            m.FaceNormals.ComputeFaceNormals();
            return m;
        }
    }

    /// <summary>
    /// One building's results: envelope radiation (kWh/m² per sensor and per vertex) and the
    /// floor-area-weighted cDA and sDA of its floors.
    /// </summary>
    public class BuildingResults
    {
        public string ID { get; set; }
        public double AverageContinuousDaylightAutonomy { get; set; }
        public double SpatialDaylightAutonomy { get; set; }
        public SensorMesh Envelope { get; set; }
        public double[] EnvelopeSensorRadiation { get; set; }
        public double[] EnvelopeVertexRadiation { get; set; }
        public List<FloorResult> FloorResults { get; set; } = new List<FloorResult>();

        public BuildingResults() { }

        public BuildingResults(Building b)
        {
            ID = b.THE_ID;
            Envelope = new SensorMesh(b.EnvMesh, b.EnvSensors.Select(s => s.node));
            EnvelopeSensorRadiation = b.EnvAccuRad;
            EnvelopeVertexRadiation = MeshFaceVertexConversion.faceCentroid2vertex(b.EnvMesh, b.EnvAccuRad);
            FloorResults = b.Floors.Select(f => new FloorResult(f)).ToList();
            double area = FloorResults.Sum(f => f.FloorArea);
            AverageContinuousDaylightAutonomy = FloorResults.Sum(f => f.FloorArea * f.CDA) / area;
            SpatialDaylightAutonomy = FloorResults.Sum(f => f.FloorArea * f.SDA) / area;
        }
    }

    /// <summary>One floor's sensor mesh and results, and the outline of its storey.</summary>
    public class FloorResult
    {
        public double FloorArea { get; set; }
        public double CDA { get; set; }
        public double SDA { get; set; }
        public double[] CentroidCDA { get; set; }
        public double[] CentroidSDA { get; set; }
        public double[] VertexCDA { get; set; }
        public double[] VertexSDA { get; set; }
        public SensorMesh Mesh { get; set; }
        public List<Point3d> Outline { get; set; }
        public double Base { get; set; }
        public double Height { get; set; }

        public FloorResult() { }

        public FloorResult(Floor f)
        {
            FloorArea = f.Area;
            CDA = f.CDAavg;
            SDA = f.SDA;
            CentroidCDA = f.CDA;
            CentroidSDA = f.DA;
            VertexCDA = MeshFaceVertexConversion.faceCentroid2vertex(f.FloorMesh, f.CDA);
            VertexSDA = MeshFaceVertexConversion.faceCentroid2vertex(f.FloorMesh, f.DA);
            Mesh = new SensorMesh(f.FloorMesh, f.vi_sensors.Select(s => s.node));
            f.Plate.Faces[0].OuterLoop.To3dCurve().TryGetPolyline(out var outline);
            Outline = outline.ToList();
            Base = Outline[0].Z - Building.WorkplaneHeight;
            Height = f.F2FDistReal;
        }

        /// <summary>The storey as a solid: the outline at floor level extruded up one storey.</summary>
        public Brep VolumeSolid()
        {
            var points = Outline.Select(p => new Point3d(p.X, p.Y, Base)).ToList();
            // Counter-clockwise seen from above, so the extrusion goes up.
            if (points.Zip(points.Skip(1), (p, q) => p.X * q.Y - q.X * p.Y).Sum() < 0) points.Reverse();
            return Extrusion.Create(new PolylineCurve(points), Height, true).ToBrep();
        }
    }
}

using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Rhino;
using Rhino.Geometry;

namespace UrbanDaylightLib
{
    /// <summary>A sensor point with its unit normal and the area it stands for.</summary>
    public class Sensor
    {
        public Point3d node;
        public Vector3d normal;
        public double area;
    }

    /// <summary>Geometry that removes the sensors lying inside it.</summary>
    public interface ISensorCuller
    {
        Guid SourceId { get; }
        bool HasIntersectingBoundingBox(BoundingBox box);
        bool ShouldCull(Point3d point);
    }

    public static class UD_Color
    {
        public static readonly Color UDBLUE = Color.FromArgb(0, 92, 171);
        public static readonly Color UDYELLOW = Color.FromArgb(255, 213, 0);
        public static readonly Color UDRED = Color.FromArgb(213, 31, 38);

        /// <summary>t (clamped to 0..1) blended from a to b.</summary>
        public static Color GetColourFromLinearGradient(double t, Color a, Color b)
        {
            t = Math.Max(0, Math.Min(1, t));
            int Mix(int x, int y) => (int)Math.Round(x + (y - x) * t);
            return Color.FromArgb(Mix(a.R, b.R), Mix(a.G, b.G), Mix(a.B, b.B));
        }

        /// <summary>0 gives low, 0.5 mid and 1 high, blended linearly between.</summary>
        public static Color GetTriColour(double t, Color low, Color mid, Color high) =>
            t < 0.5 ? GetColourFromLinearGradient(t * 2, low, mid) : GetColourFromLinearGradient(t * 2 - 1, mid, high);

        /// <summary>Writes a 256 x 16 png legend of the three-colour scale.</summary>
        public static void WriteGradiantImg(string path, Color low, Color mid, Color high)
        {
            using (var bmp = new Bitmap(256, 16))
            {
                for (int x = 0; x < 256; x++)
                    for (int y = 0; y < 16; y++)
                        bmp.SetPixel(x, y, GetTriColour(x / 255.0, low, mid, high));
                bmp.Save(path, ImageFormat.Png);
            }
        }
    }

    /// <summary>Hands the output of the outside tools to the Rhino command line.</summary>
    public static class DebugLog
    {
        public static void CaptureOutput(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data)) RhinoApp.WriteLine(e.Data);
        }

        public static void CaptureError(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data)) RhinoApp.WriteLine("error: " + e.Data);
        }
    }

    /// <summary>The window that shows the progress of a solver run.</summary>
    public class OutForm : Form
    {
        readonly TextBox log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };

        public OutForm()
        {
            Text = "UrbanDaylight";
            Size = new Size(500, 300);
            Controls.Add(log);
        }

        public void AddLine(string line)
        {
            if (InvokeRequired) BeginInvoke(new Action<string>(AddLine), line);
            else log.AppendText(line + Environment.NewLine);
        }
    }

    public static class MeshFaceVertexConversion
    {
        /// <summary>Each vertex gets the area-weighted mean of the values of the faces around it.</summary>
        public static double[] faceCentroid2vertex(Mesh m, double[] faceValues)
        {
            var sum = new double[m.Vertices.Count];
            var weight = new double[m.Vertices.Count];
            for (int i = 0; i < m.Faces.Count; i++)
            {
                var f = m.Faces[i];
                Point3d a = m.Vertices[f.A], b = m.Vertices[f.B], c = m.Vertices[f.C], d = m.Vertices[f.D];
                // Half the cross product of the diagonals is the area of a planar quad.
                double area = 0.5 * (f.IsQuad ? Vector3d.CrossProduct(c - a, d - b) : Vector3d.CrossProduct(b - a, c - a)).Length;
                foreach (int v in f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C })
                {
                    sum[v] += area * faceValues[i];
                    weight[v] += area;
                }
            }
            return sum.Select((s, v) => weight[v] > 0 ? s / weight[v] : 0).ToArray();
        }
    }
}

namespace UrbanDaylightLib.Extensions
{
    public static class BrepExtensions
    {
        /// <summary>The brep meshed with the fewest faces its planar faces need.</summary>
        public static Mesh CreateSimpleMesh(this Brep brep) => brep.CreateMesh(0);

        /// <summary>One mesh of all faces; maxEdge above zero limits the edge length.</summary>
        internal static Mesh CreateMesh(this Brep brep, double maxEdge)
        {
            var mesh = new Mesh();
            using (var mp = new MeshingParameters { SimplePlanes = maxEdge <= 0, MaximumEdgeLength = maxEdge, MinimumEdgeLength = 0 })
                foreach (var part in Mesh.CreateFromBrep(brep, mp))
                {
                    mesh.Append(part);
                    part.Dispose();
                }
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Normals.ComputeNormals();
            return mesh;
        }
    }
}

namespace UD_SolarCalc
{
    /// <summary>Sun position for a local standard time; east longitudes and time zones are positive.</summary>
    public class UD_SolarClac
    {
        public double deg2rad(double deg) => deg * Math.PI / 180;

        public double solarelevation(double lat, double lng, double radius, double month, double day, double hour, double minute, double second, double tzone, double year) =>
            Position(lat, lng, month, day, hour + minute / 60 + second / 3600, tzone, year).elevation;

        /// <summary>Degrees clockwise from north.</summary>
        public double solarazimuth(double lat, double lng, double radius, double month, double day, double hour, double minute, double second, double tzone, double year) =>
            Position(lat, lng, month, day, hour + minute / 60 + second / 3600, tzone, year).azimuth;

        (double elevation, double azimuth) Position(double lat, double lng, double month, double day, double hour, double tzone, double year)
        {
            int[] before = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334 };
            int m = (int)month - 1;
            double doy = before[m] + day + (m > 1 && year % 4 == 0 && (year % 100 != 0 || year % 400 == 0) ? 1 : 0);
            double g = 2 * Math.PI / 365 * (doy - 1 + (hour - 12) / 24);
            double eqTime = 229.18 * (0.000075 + 0.001868 * Math.Cos(g) - 0.032077 * Math.Sin(g) - 0.014615 * Math.Cos(2 * g) - 0.040849 * Math.Sin(2 * g));
            double decl = 0.006918 - 0.399912 * Math.Cos(g) + 0.070257 * Math.Sin(g) - 0.006758 * Math.Cos(2 * g)
                          + 0.000907 * Math.Sin(2 * g) - 0.002697 * Math.Cos(3 * g) + 0.00148 * Math.Sin(3 * g);
            double solarMinutes = hour * 60 + eqTime + 4 * lng - 60 * tzone;
            double ha = deg2rad(solarMinutes / 4 - 180), phi = deg2rad(lat);
            double sinEl = Math.Sin(phi) * Math.Sin(decl) + Math.Cos(phi) * Math.Cos(decl) * Math.Cos(ha);
            double az = Math.Atan2(Math.Sin(ha), Math.Cos(ha) * Math.Sin(phi) - Math.Tan(decl) * Math.Cos(phi)) * 180 / Math.PI + 180;
            return (Math.Asin(Math.Max(-1, Math.Min(1, sinEl))) * 180 / Math.PI, az % 360);
        }
    }
}

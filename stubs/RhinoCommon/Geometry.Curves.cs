// Stand-in for RhinoCommon (the Rhino host): geometry base and curves, every curve held as a polyline.
using Rhino.Runtime;

namespace Rhino.Runtime
{
    public abstract class CommonObject : IDisposable
    {
        public virtual bool IsValid => true;
        /// <summary>
        /// Does nothing here; RhinoCommon's Dispose releases the native object behind the managed
        /// one.
        /// </summary>
        public void Dispose() { }
    }

    public static class HostUtils
    {
        /// <summary>
        /// The display flag is ignored here; in Rhino this call turns OLE busy alerts on or off.
        /// </summary>
        public static void DisplayOleAlerts(bool display) { }
    }
}

namespace Rhino.Geometry
{
    public enum Continuity { C1_locus_continuous = 7 }

    public abstract class GeometryBase : CommonObject
    {
        internal abstract IEnumerable<Point3d> Points();
        internal abstract void Xf(Transform x);
        internal abstract GeometryBase Copy();
        public virtual bool HasBrepForm => false;
        public BoundingBox GetBoundingBox(bool accurate) => new(Points());
        public bool Transform(Transform xform) { Xf(xform); return true; }
        public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
        public virtual GeometryBase Duplicate() => Copy();
        public GeometryBase DuplicateShallow() => Copy();
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; private set; }
        internal override IEnumerable<Point3d> Points() { yield return Location; }
        internal override void Xf(Transform x) => Location = x * Location;
        internal override GeometryBase Copy() => new Point(Location);
    }

    /// <summary>A curve as its polyline vertices; the domain maps linearly onto the vertex index.</summary>
    public abstract class Curve : GeometryBase
    {
        internal List<Point3d> P;
        Interval domain;
        internal Curve(IEnumerable<Point3d> points)
        {
            P = points.ToList();
            domain = new Interval(0, Math.Max(1, P.Count - 1));
        }
        public override bool IsValid => P.Count >= 2 && GetLength() > 0;
        public Interval Domain { get => domain; set => domain = value; }
        public bool IsClosed => P.Count > 2 && P[0].DistanceTo(P[P.Count - 1]) <= RhinoMath.ZeroTolerance;
        public Point3d PointAtStart => P[0];
        public Point3d PointAtEnd => P[P.Count - 1];
        internal double Index(double t) => Math.Max(0, Math.Min(P.Count - 1, domain.NormalizedParameterAt(t) * (P.Count - 1)));
        internal double Param(double index) => domain.ParameterAt(index / (P.Count - 1));
        public Point3d PointAt(double t)
        {
            if (P.Count == 1) return P[0];
            var s = Index(t); var i = Math.Min((int)s, P.Count - 2);
            return P[i] + (P[i + 1] - P[i]) * (s - i);
        }
        public Vector3d TangentAt(double t)
        {
            var i = Math.Min((int)Index(t), P.Count - 2);
            var v = P[i + 1] - P[i]; v.Unitize();
            return v;
        }
        public double GetLength() => Enumerable.Range(0, Math.Max(0, P.Count - 1)).Sum(i => P[i].DistanceTo(P[i + 1]));
        public bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(P); return true; }
        internal bool TryGetPlane(out Plane plane, double tolerance = RhinoMath.ZeroTolerance)
        {
            var n = Poly.Normal(P);
            if (n.Length < 1e-12)
            {
                var d = P.Count > 1 ? P[P.Count - 1] - P[0] : Vector3d.XAxis;
                n = Math.Abs(d.Z) < 0.9 * d.Length ? Vector3d.CrossProduct(d, Vector3d.ZAxis) : Vector3d.CrossProduct(d, Vector3d.XAxis);
                if (n.Length < 1e-12) n = Vector3d.ZAxis;
                n = Vector3d.CrossProduct(n, d);
            }
            plane = new Plane(P[0], n);
            var pl = plane;
            return P.All(p => Math.Abs(pl.DistanceTo(p)) <= Math.Max(tolerance, 1e-9));
        }
        internal void Reverse() => P.Reverse();
        public PolylineCurve ToPolyline(int mainSegmentCount, int subSegmentCount, double maxAngleRadians, double maxChordLengthRatio,
            double maxAspectRatio, double tolerance, double minEdgeLength, double maxEdgeLength, bool keepStartPoint)
        {
            // Only maxEdgeLength is used: each segment is cut into equal parts no longer than it.
            // The angle, chord, aspect-ratio, tolerance, minimum-length and keepStartPoint
            // arguments are ignored, whereas RhinoCommon applies them.
            var r = new List<Point3d> { P[0] };
            for (var i = 1; i < P.Count; i++)
            {
                var n = maxEdgeLength > 0 ? Math.Max(1, (int)Math.Ceiling(P[i - 1].DistanceTo(P[i]) / maxEdgeLength - 1e-9)) : 1;
                for (var k = 1; k <= n; k++) r.Add(P[i - 1] + (P[i] - P[i - 1]) * ((double)k / n));
            }
            return new PolylineCurve(r);
        }
        public NurbsCurve ToNurbsCurve() => new(P) { Domain = domain };
        public Curve DuplicateCurve() => (Curve)Copy();
        public Curve Trim(Interval domain)
        {
            double t0 = domain.T0, t1 = domain.T1;
            double a = Index(t0), b = Index(t1);
            if (b - a <= 1e-12) return null;
            var pts = new List<Point3d> { PointAt(t0) };
            for (var i = (int)Math.Floor(a) + 1; i < b; i++) pts.Add(P[i]);
            pts.Add(PointAt(t1));
            return this is LineCurve ? new LineCurve(pts[0], pts[pts.Count - 1]) : new PolylineCurve(pts);
        }
        public Curve[] Split(IEnumerable<double> t)
        {
            var ts = t.Where(x => x > domain.Min && x < domain.Max).OrderBy(x => x).Prepend(domain.Min).Append(domain.Max).ToList();
            return Enumerable.Range(0, ts.Count - 1).Select(i => Trim(new Interval(ts[i], ts[i + 1]))).Where(c => c != null).ToArray();
        }
        public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
        {
            var best = double.MaxValue; t = domain.T0;
            for (var i = 0; i < P.Count - 1; i++)
            {
                var seg = new Line(P[i], P[i + 1]);
                var s = Math.Max(0, Math.Min(1, seg.ClosestParameter(testPoint)));
                var d = seg.PointAt(s).DistanceTo(testPoint);
                if (d < best) { best = d; t = Param(i + s); }
            }
            return maximumDistance <= 0 || best <= maximumDistance;
        }
        /// <summary>Kinks are the vertices where the direction turns.</summary>
        public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
        {
            for (var i = 1; i < P.Count - 1; i++)
            {
                var ti = Param(i);
                if (ti > t0 && ti < t1 && (P[i] - P[i - 1]).IsParallelTo(P[i + 1] - P[i]) != 1) { t = ti; return true; }
            }
            t = RhinoMath.UnsetValue;
            return false;
        }
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, RhinoMath.SqrtEpsilon);
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            var open = inputCurves.Where(c => c != null).Select(c => new List<Curve> { c.DuplicateCurve() }).ToList();
            var done = new List<Curve>();
            while (open.Count > 0)
            {
                var chain = open[0]; open.RemoveAt(0);
                for (var grown = true; grown && !Closed(chain);)
                {
                    grown = false;
                    for (var i = 0; i < open.Count && !grown; i++)
                    {
                        var c = open[i][0];
                        Point3d s = chain[0].PointAtStart, e = chain[chain.Count - 1].PointAtEnd;
                        if (c.PointAtStart.DistanceTo(e) <= joinTolerance) chain.Add(c);
                        else if (c.PointAtEnd.DistanceTo(e) <= joinTolerance) { c.Reverse(); chain.Add(c); }
                        else if (c.PointAtEnd.DistanceTo(s) <= joinTolerance) chain.Insert(0, c);
                        else if (c.PointAtStart.DistanceTo(s) <= joinTolerance) { c.Reverse(); chain.Insert(0, c); }
                        else continue;
                        open.RemoveAt(i); grown = true;
                    }
                }
                done.Add(chain.Count == 1 ? chain[0] : new PolyCurve(chain));
            }
            return done.ToArray();

            bool Closed(List<Curve> ch) => ch.Count > 1 && ch[0].PointAtStart.DistanceTo(ch[ch.Count - 1].PointAtEnd) <= joinTolerance || ch.Count == 1 && ch[0].IsClosed;
        }
        internal override IEnumerable<Point3d> Points() => P;
        internal override void Xf(Transform x) { for (var i = 0; i < P.Count; i++) P[i] = x * P[i]; }
        internal override GeometryBase Copy()
        {
            var c = (Curve)MemberwiseClone();
            c.P = new List<Point3d>(P);
            return c;
        }
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points) { }
        public int PointCount => P.Count;
        public Point3d Point(int index) => P[index];
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points) { }
    }

    public class LineCurve : Curve
    {
        public LineCurve(Line line) : base(new[] { line.From, line.To }) { }
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
        public Line Line { get => new(P[0], P[P.Count - 1]); set => P = new List<Point3d> { value.From, value.To }; }
    }

    /// <summary>Named by callers' type tests; no arcs are made here.</summary>
    public class ArcCurve : Curve
    {
        ArcCurve() : base(Enumerable.Empty<Point3d>()) { }
    }

    public class PolyCurve : Curve
    {
        readonly List<Curve> segments;
        internal PolyCurve(IEnumerable<Curve> curves) : base(Enumerable.Empty<Point3d>())
        {
            segments = curves.ToList();
            foreach (var c in segments) P.AddRange(P.Count > 0 && c.P[0].DistanceTo(P[P.Count - 1]) <= RhinoMath.ZeroTolerance ? c.P.Skip(1) : c.P);
            Domain = new Interval(0, Math.Max(1, P.Count - 1));
        }
        internal IReadOnlyList<Curve> Segments => segments;
        /// <summary>Segments are never nested here.</summary>
        public bool RemoveNesting() => true;
        public Curve[] Explode() => segments.Select(s => s.DuplicateCurve()).ToArray();
        internal override void Xf(Transform x) { base.Xf(x); foreach (var s in segments) s.Xf(x); }
        internal override GeometryBase Copy() => new PolyCurve(segments.Select(s => s.DuplicateCurve())) { Domain = Domain };
    }
}

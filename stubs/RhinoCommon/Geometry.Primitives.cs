// Stand-in for RhinoCommon (the Rhino host): points, vectors, planes, intervals, lines, boxes and transforms.
namespace Rhino.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Point3d p) : this(p.X, p.Y, p.Z) { }
        public Point3d(Point3f p) : this(p.X, p.Y, p.Z) { }
        public static Point3d Origin => new(0, 0, 0);
        internal static Point3d Unset => new(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public double DistanceTo(Point3d o) => (this - o).Length;
        public bool EpsilonEquals(Point3d o, double eps) => Math.Abs(X - o.X) <= eps && Math.Abs(Y - o.Y) <= eps && Math.Abs(Z - o.Z) <= eps;
        public void Transform(Transform x) => this = x * this;
        public static Point3d[] CullDuplicates(IEnumerable<Point3d> points, double tolerance)
        {
            var r = new List<Point3d>();
            foreach (var p in points) if (!r.Any(q => q.DistanceTo(p) <= tolerance)) r.Add(p);
            return r.ToArray();
        }
        public static Point3d operator +(Point3d a, Vector3d b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator +(Point3d a, Point3d b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator -(Point3d a, Vector3d b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(Point3d a, double t) => new(a.X * t, a.Y * t, a.Z * t);
        public static Point3d operator /(Point3d a, double t) => new(a.X / t, a.Y / t, a.Z / t);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);
        public static implicit operator Point3d(Point3f p) => new(p);
        public static explicit operator Point3d(Vector3d v) => new(v.X, v.Y, v.Z);
        public static explicit operator Vector3d(Point3d p) => new(p.X, p.Y, p.Z);
        public bool Equals(Point3d o) => X == o.X && Y == o.Y && Z == o.Z;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Point3f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static explicit operator Point3f(Point3d p) => new((float)p.X, (float)p.Y, (float)p.Z);
    }

    public struct Point2f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public Point2f(float x, float y) { X = x; Y = y; }
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d XAxis => new(1, 0, 0);
        public static Vector3d YAxis => new(0, 1, 0);
        public static Vector3d ZAxis => new(0, 0, 1);
        public double Length => Math.Sqrt(SquareLength);
        public double SquareLength => X * X + Y * Y + Z * Z;
        public bool Unitize()
        {
            var l = Length;
            if (l <= 0) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        public bool Reverse() { this = -this; return true; }
        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            this = Geometry.Transform.Rotation(angleRadians, rotationAxis) * this;
            return true;
        }
        /// <summary>1 when parallel, -1 when antiparallel, 0 otherwise (or when either is zero).</summary>
        public int IsParallelTo(Vector3d other) => IsParallelTo(other, RhinoMath.DefaultAngleTolerance);
        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            var l = Length * other.Length;
            if (l <= 0) return 0;
            var c = this * other / l;
            var ct = Math.Cos(angleTolerance);
            return c >= ct ? 1 : c <= -ct ? -1 : 0;
        }
        public bool IsPerpendicularTo(Vector3d other)
        {
            var l = Length * other.Length;
            return l > 0 && Math.Abs(this * other / l) <= Math.Sin(RhinoMath.DefaultAngleTolerance);
        }
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) => new(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            var l = a.Length * b.Length;
            return l <= 0 ? RhinoMath.UnsetValue : Math.Acos(Math.Max(-1, Math.Min(1, a * b / l)));
        }
        public static Vector3d operator +(Vector3d a, Vector3d b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a) => new(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double t) => new(a.X * t, a.Y * t, a.Z * t);
        public static Vector3d operator *(double t, Vector3d a) => a * t;
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator /(Vector3d a, double t) => new(a.X / t, a.Y / t, a.Z / t);
        public static implicit operator Vector3d(Vector3f v) => new(v.X, v.Y, v.Z);
        public bool Equals(Vector3d o) => X == o.X && Y == o.Y && Z == o.Z;
        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Vector3f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static explicit operator Vector3f(Vector3d v) => new((float)v.X, (float)v.Y, (float)v.Z);
    }

    public struct Interval
    {
        internal double T0, T1;
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public double Length => T1 - T0;
        internal double ParameterAt(double normalized) => T0 + normalized * (T1 - T0);
        internal double NormalizedParameterAt(double t) => T1 == T0 ? 0 : (t - T0) / (T1 - T0);
    }

    public struct Plane
    {
        public Point3d Origin { get; set; }
        internal Vector3d XAxis, YAxis, ZAxis;
        public Vector3d Normal => ZAxis;
        public Plane(Point3d origin, Vector3d normal)
        {
            var z = normal; z.Unitize();
            var x = Math.Abs(z.Z) < 0.9 ? Vector3d.CrossProduct(Vector3d.ZAxis, z) : Vector3d.CrossProduct(z, Vector3d.YAxis);
            x.Unitize();
            Origin = origin; ZAxis = z; XAxis = x; YAxis = Vector3d.CrossProduct(z, x);
        }
        internal Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            var x = xDirection; x.Unitize();
            var z = Vector3d.CrossProduct(xDirection, yDirection); z.Unitize();
            Origin = origin; XAxis = x; ZAxis = z; YAxis = Vector3d.CrossProduct(z, x);
        }
        internal static Plane WorldXY => new(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        internal Point3d PointAt(double u, double v, double w = 0) => Origin + XAxis * u + YAxis * v + ZAxis * w;
        /// <summary>Signed distance along the normal.</summary>
        public double DistanceTo(Point3d p) => (p - Origin) * ZAxis;
        internal Point3d ClosestPoint(Point3d p) => p - ZAxis * DistanceTo(p);
        internal void ClosestParameter(Point3d p, out double u, out double v)
        {
            var d = p - Origin; u = d * XAxis; v = d * YAxis;
        }
    }

    public struct Line : IEquatable<Line>
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d from, Vector3d span) : this(from, from + span) { }
        public double Length => From.DistanceTo(To);
        internal Vector3d Direction => To - From;
        public Point3d PointAt(double t) => From + Direction * t;
        internal double ClosestParameter(Point3d p)
        {
            var d = Direction; var l = d.SquareLength;
            return l <= 0 ? 0 : (p - From) * d / l;
        }
        public Point3d ClosestPoint(Point3d testPoint, bool limitToFiniteSegment)
        {
            var t = ClosestParameter(testPoint);
            if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
            return PointAt(t);
        }
        public bool Equals(Line o) => From == o.From && To == o.To;
        public override bool Equals(object obj) => obj is Line l && Equals(l);
        public override int GetHashCode() => (From, To).GetHashCode();
    }

    public struct Ray3d
    {
        internal readonly Point3d Position;
        internal readonly Vector3d Direction;
        public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }
    }

    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        internal BoundingBox(IEnumerable<Point3d> points)
        {
            Min = new Point3d(1, 1, 1); Max = new Point3d(-1, -1, -1);
            foreach (var p in points)
                if (!IsValid) { Min = p; Max = p; }
                else
                {
                    Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
                    Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
                }
        }
        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        internal Vector3d Diagonal => Max - Min;
        /// <summary>The point at normalized coordinates (0..1 from Min to Max) on each axis.</summary>
        public Point3d PointAt(double tx, double ty, double tz) =>
            new(Min.X + tx * (Max.X - Min.X), Min.Y + ty * (Max.Y - Min.Y), Min.Z + tz * (Max.Z - Min.Z));
        /// <summary>Bottom four corners counter-clockwise from Min, then the top four.</summary>
        internal Point3d[] GetCorners()
        {
            var b = this;
            return Enumerable.Range(0, 8).Select(i => b.PointAt(i % 4 == 1 || i % 4 == 2 ? 1 : 0, i % 4 >= 2 ? 1 : 0, i / 4)).ToArray();
        }
        /// <summary>The overlap of the two boxes; not valid when they do not meet.</summary>
        public static BoundingBox Intersection(BoundingBox a, BoundingBox b) =>
            new(new Point3d(Math.Max(a.Min.X, b.Min.X), Math.Max(a.Min.Y, b.Min.Y), Math.Max(a.Min.Z, b.Min.Z)),
                new Point3d(Math.Min(a.Max.X, b.Max.X), Math.Min(a.Max.Y, b.Max.Y), Math.Min(a.Max.Z, b.Max.Z)));
        public void Inflate(double xAmount, double yAmount, double zAmount)
        {
            var d = new Vector3d(xAmount, yAmount, zAmount);
            Min -= d; Max += d;
        }
    }

    /// <summary>A box in a plane's coordinates.</summary>
    public struct Box
    {
        readonly Plane plane;
        readonly Interval x, y, z;
        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize) { plane = basePlane; x = xSize; y = ySize; z = zSize; }
        /// <summary>The box aligned with basePlane that holds the geometry.</summary>
        public Box(Plane basePlane, GeometryBase geometry)
        {
            plane = basePlane;
            var c = geometry.Points().Select(p => p - basePlane.Origin).Select(d => (d * basePlane.XAxis, d * basePlane.YAxis, d * basePlane.ZAxis)).ToList();
            x = new Interval(c.Min(q => q.Item1), c.Max(q => q.Item1));
            y = new Interval(c.Min(q => q.Item2), c.Max(q => q.Item2));
            z = new Interval(c.Min(q => q.Item3), c.Max(q => q.Item3));
        }
        public bool Contains(Point3d point)
        {
            var d = point - plane.Origin;
            static bool In(Interval i, double v) => v >= i.Min - 1e-12 && v <= i.Max + 1e-12;
            return In(x, d * plane.XAxis) && In(y, d * plane.YAxis) && In(z, d * plane.ZAxis);
        }
        public bool Contains(Box box)
        {
            var b = this;
            return new[] { box.x.T0, box.x.T1 }.All(u => new[] { box.y.T0, box.y.T1 }.All(v => new[] { box.z.T0, box.z.T1 }.All(w => b.Contains(box.plane.PointAt(u, v, w)))));
        }
    }

    /// <summary>A 4x4 matrix acting on points (w=1) and vectors (w=0).</summary>
    public struct Transform
    {
        double[,] m;
        /// <summary>
        /// A Transform made with new Transform() or default acts as the identity in this stub,
        /// because the matrix is first created as identity; in RhinoCommon such a Transform has all
        /// sixteen entries zero, and Transform.Identity gives the identity.
        /// </summary>
        double[,] M => m ??= new double[4, 4] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };
        public static Transform Translation(Vector3d motion)
        {
            var t = new Transform();
            t.M[0, 3] = motion.X; t.M[1, 3] = motion.Y; t.M[2, 3] = motion.Z;
            return t;
        }
        public static Transform Scale(Point3d anchor, double scaleFactor)
        {
            var t = new Transform();
            for (var i = 0; i < 3; i++) t.M[i, i] = scaleFactor;
            t.M[0, 3] = anchor.X * (1 - scaleFactor); t.M[1, 3] = anchor.Y * (1 - scaleFactor); t.M[2, 3] = anchor.Z * (1 - scaleFactor);
            return t;
        }
        /// <summary>Right-handed rotation about an axis through the origin.</summary>
        internal static Transform Rotation(double angleRadians, Vector3d axis)
        {
            var a = axis; a.Unitize();
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), C = 1 - c, x = a.X, y = a.Y, z = a.Z;
            var t = new Transform();
            double[,] r = { { c + x * x * C, x * y * C - z * s, x * z * C + y * s }, { y * x * C + z * s, c + y * y * C, y * z * C - x * s }, { z * x * C - y * s, z * y * C + x * s, c + z * z * C } };
            for (var i = 0; i < 3; i++) for (var j = 0; j < 3; j++) t.M[i, j] = r[i, j];
            return t;
        }
        public static Point3d operator *(Transform t, Point3d p)
        {
            var m = t.M;
            return new Point3d(m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3], m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
                m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]);
        }
        public static Vector3d operator *(Transform t, Vector3d v)
        {
            var m = t.M;
            return new Vector3d(m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z, m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z, m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);
        }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }
        internal bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
        internal Point3d First => this[0];
        internal Point3d Last => this[Count - 1];
        public Line[] GetSegments() => Enumerable.Range(0, Math.Max(0, Count - 1)).Select(i => new Line(this[i], this[i + 1])).ToArray();
        /// <summary>
        /// Returns a PolylineCurve in this stub, whereas RhinoCommon's Polyline.ToNurbsCurve
        /// returns a NurbsCurve.
        /// </summary>
        public PolylineCurve ToNurbsCurve() => new(this);
        internal Point3d ClosestPoint(Point3d p) => GetSegments().Select(s => s.ClosestPoint(p, true)).OrderBy(q => q.DistanceTo(p)).DefaultIfEmpty(this[0]).First();
    }
}

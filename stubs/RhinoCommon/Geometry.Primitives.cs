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
        public Point3d(Vector3d v) : this(v.X, v.Y, v.Z) { }
        public static Point3d Origin => new(0, 0, 0);
        public static Point3d Unset => new(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => X != RhinoMath.UnsetValue && !double.IsNaN(X + Y + Z);
        public double DistanceTo(Point3d o) => (this - o).Length;
        public double DistanceToSquared(Point3d o) => (this - o).SquareLength;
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
        public static Point3d operator -(Point3d a) => new(-a.X, -a.Y, -a.Z);
        public static Point3d operator *(Point3d a, double t) => new(a.X * t, a.Y * t, a.Z * t);
        public static Point3d operator *(double t, Point3d a) => a * t;
        public static Point3d operator /(Point3d a, double t) => new(a.X / t, a.Y / t, a.Z / t);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);
        public static implicit operator Point3d(Point3f p) => new(p);
        public static explicit operator Point3d(Vector3d v) => new(v);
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
        public override string ToString() => ((Point3d)this).ToString();
    }

    public struct Point2f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public Point2f(float x, float y) { X = x; Y = y; }
        public Point2f(double x, double y) : this((float)x, (float)y) { }
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Vector3d v) : this(v.X, v.Y, v.Z) { }
        public Vector3d(Vector3f v) : this(v.X, v.Y, v.Z) { }
        public Vector3d(Point3d p) : this(p.X, p.Y, p.Z) { }
        public static Vector3d XAxis => new(1, 0, 0);
        public static Vector3d YAxis => new(0, 1, 0);
        public static Vector3d ZAxis => new(0, 0, 1);
        public static Vector3d Zero => new(0, 0, 0);
        public static Vector3d Unset => new(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public double Length => Math.Sqrt(SquareLength);
        public double SquareLength => X * X + Y * Y + Z * Z;
        public bool IsZero => X == 0 && Y == 0 && Z == 0;
        public bool IsValid => X != RhinoMath.UnsetValue && !double.IsNaN(X + Y + Z);
        public bool IsUnitVector => Math.Abs(Length - 1) <= 1e-9;
        public bool Unitize()
        {
            var l = Length;
            if (l <= 0) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        public bool Reverse() { X = -X; Y = -Y; Z = -Z; return true; }
        public bool Rotate(double angleRadians, Vector3d axis)
        {
            this = Geometry.Transform.Rotation(angleRadians, axis, Point3d.Origin) * this;
            return true;
        }
        public void Transform(Transform x) => this = x * this;
        public int IsParallelTo(Vector3d other) => IsParallelTo(other, RhinoMath.DefaultAngleTolerance);
        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            var la = Length; var lb = other.Length;
            if (la <= 0 || lb <= 0) return 0;
            var c = this * other / (la * lb);
            var ct = Math.Cos(angleTolerance);
            return c >= ct ? 1 : c <= -ct ? -1 : 0;
        }
        public bool IsPerpendicularTo(Vector3d other) => IsPerpendicularTo(other, RhinoMath.DefaultAngleTolerance);
        public bool IsPerpendicularTo(Vector3d other, double angleTolerance)
        {
            var la = Length; var lb = other.Length;
            return la > 0 && lb > 0 && Math.Abs(this * other / (la * lb)) <= Math.Sin(angleTolerance);
        }
        public bool EpsilonEquals(Vector3d o, double eps) => Math.Abs(X - o.X) <= eps && Math.Abs(Y - o.Y) <= eps && Math.Abs(Z - o.Z) <= eps;
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) => new(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double Multiply(Vector3d a, Vector3d b) => a * b;
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            var l = a.Length * b.Length;
            return l <= 0 ? RhinoMath.UnsetValue : Math.Acos(Math.Max(-1, Math.Min(1, a * b / l)));
        }
        /// <summary>Signed angle of b from a, measured counter-clockwise about the normal of plane.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            var ang = Math.Atan2(CrossProduct(a, b) * plane.ZAxis, a * b);
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }
        public static Vector3d operator +(Vector3d a, Vector3d b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double t) => new(a.X * t, a.Y * t, a.Z * t);
        public static Vector3d operator *(double t, Vector3d a) => a * t;
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator /(Vector3d a, double t) => new(a.X / t, a.Y / t, a.Z / t);
        public static bool operator ==(Vector3d a, Vector3d b) => a.Equals(b);
        public static bool operator !=(Vector3d a, Vector3d b) => !a.Equals(b);
        public static implicit operator Vector3d(Vector3f v) => new(v);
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
        public override string ToString() => ((Vector3d)this).ToString();
    }

    public struct Interval
    {
        public double T0 { get; set; }
        public double T1 { get; set; }
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public double Mid => (T0 + T1) / 2;
        public double Length => T1 - T0;
        public bool IsValid => !double.IsNaN(T0 + T1) && T0 != RhinoMath.UnsetValue;
        public double ParameterAt(double normalized) => T0 + normalized * (T1 - T0);
        public double NormalizedParameterAt(double t) => T1 == T0 ? 0 : (t - T0) / (T1 - T0);
        public bool IncludesParameter(double t) => t >= Min && t <= Max;
        public override string ToString() => FormattableString.Invariant($"{T0},{T1}");
    }

    public struct Plane
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;
        public Plane(Point3d origin, Vector3d normal)
        {
            var z = normal; z.Unitize();
            var x = Math.Abs(z.Z) < 0.9 ? Vector3d.CrossProduct(Vector3d.ZAxis, z) : Vector3d.CrossProduct(z, Vector3d.YAxis);
            x.Unitize();
            Origin = origin; ZAxis = z; XAxis = x; YAxis = Vector3d.CrossProduct(z, x);
        }
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            var x = xDirection; x.Unitize();
            var z = Vector3d.CrossProduct(xDirection, yDirection); z.Unitize();
            Origin = origin; XAxis = x; ZAxis = z; YAxis = Vector3d.CrossProduct(z, x);
        }
        public Plane(Point3d a, Point3d b, Point3d c) : this(a, b - a, c - a) { }
        public static Plane WorldXY => new(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        public bool IsValid => ZAxis.Length > 0.5;
        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
        public Point3d PointAt(double u, double v, double w) => Origin + XAxis * u + YAxis * v + ZAxis * w;
        public double DistanceTo(Point3d p) => (p - Origin) * ZAxis;
        public Point3d ClosestPoint(Point3d p) => p - ZAxis * DistanceTo(p);
        public bool ClosestParameter(Point3d p, out double u, out double v)
        {
            var d = p - Origin; u = d * XAxis; v = d * YAxis;
            return true;
        }
        public bool Flip() { (XAxis, YAxis) = (YAxis, XAxis); ZAxis = -ZAxis; return true; }
        public bool Transform(Transform x)
        {
            var o = x * Origin;
            var px = x * (Origin + XAxis); var py = x * (Origin + YAxis);
            this = new Plane(o, px - o, py - o);
            return true;
        }
    }

    public struct Line : IEquatable<Line>
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d from, Vector3d span) : this(from, from + span) { }
        public Line(double x0, double y0, double z0, double x1, double y1, double z1) : this(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) { }
        public double Length => From.DistanceTo(To);
        public Vector3d Direction => To - From;
        public Vector3d UnitTangent { get { var d = Direction; d.Unitize(); return d; } }
        public bool IsValid => From != To;
        public Point3d PointAt(double t) => From + Direction * t;
        public double ClosestParameter(Point3d p)
        {
            var d = Direction; var l = d.SquareLength;
            return l <= 0 ? 0 : (p - From) * d / l;
        }
        public Point3d ClosestPoint(Point3d p, bool limitToFiniteSegment)
        {
            var t = ClosestParameter(p);
            if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
            return PointAt(t);
        }
        public double DistanceTo(Point3d p, bool limitToFiniteSegment) => p.DistanceTo(ClosestPoint(p, limitToFiniteSegment));
        public BoundingBox BoundingBox => new(new[] { From, To });
        public bool Flip() { (From, To) = (To, From); return true; }
        public bool Transform(Transform x) { From = x * From; To = x * To; return true; }
        public LineCurve ToNurbsCurve() => new(this);
        public bool Equals(Line o) => From == o.From && To == o.To;
        public override bool Equals(object obj) => obj is Line l && Equals(l);
        public override int GetHashCode() => (From, To).GetHashCode();
        public static bool operator ==(Line a, Line b) => a.Equals(b);
        public static bool operator !=(Line a, Line b) => !a.Equals(b);
    }

    public struct Ray3d
    {
        public Point3d Position { get; }
        public Vector3d Direction { get; }
        public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }
        public Point3d PointAt(double t) => Position + Direction * t;
    }

    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(double x0, double y0, double z0, double x1, double y1, double z1) : this(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) { }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            foreach (var p in points) Union(p);
        }
        public static BoundingBox Empty => new(new Point3d(1, 1, 1), new Point3d(-1, -1, -1));
        public static BoundingBox Unset => Empty;
        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z && Min.IsValid && Max.IsValid;
        public Point3d Center => (Min + Max) / 2;
        public Vector3d Diagonal => Max - Min;
        public double Volume => IsValid ? Diagonal.X * Diagonal.Y * Diagonal.Z : 0;
        public Point3d PointAt(double tx, double ty, double tz) =>
            new(Min.X + tx * (Max.X - Min.X), Min.Y + ty * (Max.Y - Min.Y), Min.Z + tz * (Max.Z - Min.Z));
        public Point3d[] GetCorners()
        {
            var r = new Point3d[8];
            for (var i = 0; i < 8; i++) r[i] = PointAt(i == 1 || i == 2 || i == 5 || i == 6 ? 1 : 0, i == 2 || i == 3 || i == 6 || i == 7 ? 1 : 0, i >> 2);
            return r;
        }
        public void Union(Point3d p)
        {
            if (!IsValid) { Min = p; Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }
        public void Union(BoundingBox b)
        {
            if (!b.IsValid) return;
            Union(b.Min); Union(b.Max);
        }
        public static BoundingBox Union(BoundingBox a, BoundingBox b) { a.Union(b); return a; }
        public static BoundingBox Intersection(BoundingBox a, BoundingBox b)
        {
            if (!a.IsValid || !b.IsValid) return Empty;
            return new BoundingBox(new Point3d(Math.Max(a.Min.X, b.Min.X), Math.Max(a.Min.Y, b.Min.Y), Math.Max(a.Min.Z, b.Min.Z)),
                new Point3d(Math.Min(a.Max.X, b.Max.X), Math.Min(a.Max.Y, b.Max.Y), Math.Min(a.Max.Z, b.Max.Z)));
        }
        public void Inflate(double amount) => Inflate(amount, amount, amount);
        public void Inflate(double x, double y, double z)
        {
            if (!IsValid) return;
            Min -= new Vector3d(x, y, z); Max += new Vector3d(x, y, z);
        }
        public bool Contains(Point3d p) => Contains(p, false);
        public bool Contains(Point3d p, bool strict) => strict
            ? p.X > Min.X && p.X < Max.X && p.Y > Min.Y && p.Y < Max.Y && p.Z > Min.Z && p.Z < Max.Z
            : p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;
        public bool Contains(BoundingBox b) => Contains(b.Min) && Contains(b.Max);
        public Point3d ClosestPoint(Point3d p) =>
            new(Math.Max(Min.X, Math.Min(Max.X, p.X)), Math.Max(Min.Y, Math.Min(Max.Y, p.Y)), Math.Max(Min.Z, Math.Min(Max.Z, p.Z)));
        public Brep ToBrep() => Brep.CreateFromBox(this);
    }

    public struct Box
    {
        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }
        public Interval Z { get; set; }
        public Box(Plane basePlane, Interval x, Interval y, Interval z) { Plane = basePlane; X = x; Y = y; Z = z; }
        public Box(BoundingBox b) : this(Plane.WorldXY, new Interval(b.Min.X, b.Max.X), new Interval(b.Min.Y, b.Max.Y), new Interval(b.Min.Z, b.Max.Z)) { }
        /// <summary>The box aligned with basePlane that holds the geometry.</summary>
        public Box(Plane basePlane, GeometryBase geometry) : this(basePlane, geometry.Points())
        {
        }
        public Box(Plane basePlane, IEnumerable<Point3d> points)
        {
            Plane = basePlane;
            double[] lo = { double.MaxValue, double.MaxValue, double.MaxValue }, hi = { double.MinValue, double.MinValue, double.MinValue };
            foreach (var p in points)
            {
                var d = p - basePlane.Origin;
                var c = new[] { d * basePlane.XAxis, d * basePlane.YAxis, d * basePlane.ZAxis };
                for (var i = 0; i < 3; i++) { lo[i] = Math.Min(lo[i], c[i]); hi[i] = Math.Max(hi[i], c[i]); }
            }
            X = new Interval(lo[0], hi[0]); Y = new Interval(lo[1], hi[1]); Z = new Interval(lo[2], hi[2]);
        }
        public bool IsValid => X.Min <= X.Max && Y.Min <= Y.Max && Z.Min <= Z.Max;
        public Point3d Center => PointAt(0.5, 0.5, 0.5);
        public double Volume => X.Length * Y.Length * Z.Length;
        public Point3d PointAt(double x, double y, double z) => Plane.PointAt(X.ParameterAt(x), Y.ParameterAt(y), Z.ParameterAt(z));
        public Point3d[] GetCorners()
        {
            var b = this;
            return new[] { (0, 0, 0), (1, 0, 0), (1, 1, 0), (0, 1, 0), (0, 0, 1), (1, 0, 1), (1, 1, 1), (0, 1, 1) }.Select(c => b.PointAt(c.Item1, c.Item2, c.Item3)).ToArray();
        }
        public bool Contains(Point3d p) => Contains(p, false);
        public bool Contains(Point3d p, bool strict)
        {
            var d = p - Plane.Origin;
            bool In(Interval i, double v) => strict ? v > i.Min && v < i.Max : v >= i.Min - 1e-12 && v <= i.Max + 1e-12;
            return In(X, d * Plane.XAxis) && In(Y, d * Plane.YAxis) && In(Z, d * Plane.ZAxis);
        }
        public bool Contains(Box box) { var b = this; return box.GetCorners().All(c => b.Contains(c)); }
        public bool Contains(BoundingBox box) => Contains(new Box(box));
        public BoundingBox BoundingBox => new(GetCorners());
        public Brep ToBrep() => Brep.CreateFromBox(GetCorners());
    }

    public struct Rectangle3d
    {
        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }
        public Rectangle3d(Plane plane, double width, double height) : this(plane, new Interval(0, width), new Interval(0, height)) { }
        public Rectangle3d(Plane plane, Interval x, Interval y) { Plane = plane; X = x; Y = y; }
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            Plane = plane;
            plane.ClosestParameter(cornerA, out var u0, out var v0);
            plane.ClosestParameter(cornerB, out var u1, out var v1);
            X = new Interval(u0, u1); Y = new Interval(v0, v1);
        }
        public double Width => Math.Abs(X.Length);
        public double Height => Math.Abs(Y.Length);
        public double Area => Width * Height;
        public Point3d Center => Plane.PointAt(X.Mid, Y.Mid);
        public Point3d Corner(int i) => Plane.PointAt(i == 1 || i == 2 ? X.T1 : X.T0, i >= 2 ? Y.T1 : Y.T0);
        public Polyline ToPolyline() => new(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });
        public PolylineCurve ToNurbsCurve() => new(ToPolyline());
    }

    /// <summary>A 4x4 matrix acting on points (w=1) and vectors (w=0).</summary>
    public struct Transform
    {
        private double[,] m;
        double[,] M => m ??= new double[4, 4] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };
        public double this[int row, int column] { get => M[row, column]; set { var a = (double[,])M.Clone(); a[row, column] = value; m = a; } }
        public static Transform Identity => new();
        public bool IsIdentity { get { var a = M; return Enumerable.Range(0, 16).All(i => a[i / 4, i % 4] == (i / 4 == i % 4 ? 1 : 0)); } }
        public static Transform Translation(Vector3d v) => Translation(v.X, v.Y, v.Z);
        public static Transform Translation(double dx, double dy, double dz)
        {
            var t = new Transform();
            t.M[0, 3] = dx; t.M[1, 3] = dy; t.M[2, 3] = dz;
            return t;
        }
        public static Transform Scale(Point3d anchor, double factor) => Scale(new Plane(anchor, Vector3d.XAxis, Vector3d.YAxis), factor, factor, factor);
        public static Transform Scale(Plane plane, double xFactor, double yFactor, double zFactor)
        {
            var t = new Transform();
            var o = plane.Origin;
            double[] f = { xFactor, yFactor, zFactor };
            Vector3d[] ax = { plane.XAxis, plane.YAxis, plane.ZAxis };
            for (var r = 0; r < 3; r++)
                for (var c = 0; c < 3; c++)
                    t.M[r, c] = Enumerable.Range(0, 3).Sum(k => f[k] * Get(ax[k], r) * Get(ax[k], c));
            for (var r = 0; r < 3; r++) t.M[r, 3] = Get((Vector3d)o, r) - Enumerable.Range(0, 3).Sum(c => t.M[r, c] * Get((Vector3d)o, c));
            return t;
        }
        public static Transform Rotation(double angleRadians, Point3d center) => Rotation(angleRadians, Vector3d.ZAxis, center);
        public static Transform Rotation(double angleRadians, Vector3d axis, Point3d center)
        {
            var a = axis; a.Unitize();
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), C = 1 - c;
            var t = new Transform();
            double x = a.X, y = a.Y, z = a.Z;
            double[,] r = { { c + x * x * C, x * y * C - z * s, x * z * C + y * s }, { y * x * C + z * s, c + y * y * C, y * z * C - x * s }, { z * x * C - y * s, z * y * C + x * s, c + z * z * C } };
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++) t.M[i, j] = r[i, j];
                t.M[i, 3] = Get((Vector3d)center, i) - (r[i, 0] * center.X + r[i, 1] * center.Y + r[i, 2] * center.Z);
            }
            return t;
        }
        public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d center)
        {
            var axis = Vector3d.CrossProduct(startDirection, endDirection);
            var angle = Vector3d.VectorAngle(startDirection, endDirection);
            if (axis.Length < 1e-12) axis = startDirection * endDirection >= 0 ? Vector3d.ZAxis : new Plane(center, startDirection).XAxis;
            return Rotation(angle, axis, center);
        }
        /// <summary>Maps plane0 coordinates onto plane1.</summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1)
        {
            var t = new Transform();
            Vector3d[] a = { plane0.XAxis, plane0.YAxis, plane0.ZAxis }, b = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
            for (var r = 0; r < 3; r++)
                for (var c = 0; c < 3; c++)
                    t.M[r, c] = Enumerable.Range(0, 3).Sum(k => Get(b[k], r) * Get(a[k], c));
            var o = t * (Vector3d)plane0.Origin;
            for (var r = 0; r < 3; r++) t.M[r, 3] = Get((Vector3d)plane1.Origin, r) - Get(o, r);
            return t;
        }
        public static Transform Mirror(Plane mirrorPlane)
        {
            var n = mirrorPlane.ZAxis; var t = new Transform();
            for (var r = 0; r < 3; r++)
                for (var c = 0; c < 3; c++) t.M[r, c] = (r == c ? 1 : 0) - 2 * Get(n, r) * Get(n, c);
            var o = mirrorPlane.Origin; var d = 2 * ((Vector3d)o * n);
            for (var r = 0; r < 3; r++) t.M[r, 3] = d * Get(n, r);
            return t;
        }
        static double Get(Vector3d v, int i) => i == 0 ? v.X : i == 1 ? v.Y : v.Z;
        public static Transform operator *(Transform a, Transform b)
        {
            var t = new Transform();
            for (var r = 0; r < 4; r++)
                for (var c = 0; c < 4; c++)
                    t.M[r, c] = Enumerable.Range(0, 4).Sum(k => a.M[r, k] * b.M[k, c]);
            return t;
        }
        public static Point3d operator *(Transform t, Point3d p)
        {
            var m = t.M;
            var w = m[3, 0] * p.X + m[3, 1] * p.Y + m[3, 2] * p.Z + m[3, 3];
            return new Point3d(m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3], m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
                m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]) / (w == 0 ? 1 : w);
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
        public Polyline(int capacity) : base(capacity) { }
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
        public bool IsValid => Count >= 2;
        public bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
        public int SegmentCount => Math.Max(0, Count - 1);
        public double Length => GetSegments().Sum(s => s.Length);
        public Point3d First => this[0];
        public Point3d Last => this[Count - 1];
        public Line SegmentAt(int i) => new(this[i], this[i + 1]);
        public Line[] GetSegments() => Enumerable.Range(0, SegmentCount).Select(SegmentAt).ToArray();
        public Point3d CenterPoint() => Count == 0 ? Point3d.Unset : this.Take(IsClosed ? Count - 1 : Count).Aggregate(Point3d.Origin, (a, p) => a + p) / (IsClosed ? Count - 1 : Count);
        public BoundingBox BoundingBox => new(this);
        public void Transform(Transform x) { for (var i = 0; i < Count; i++) this[i] = x * this[i]; }
        public Polyline Duplicate() => new(this);
        public PolylineCurve ToPolylineCurve() => new(this);
        public PolylineCurve ToNurbsCurve() => new(this);
        public Point3d ClosestPoint(Point3d p) => GetSegments().Select(s => s.ClosestPoint(p, true)).OrderBy(q => q.DistanceTo(p)).DefaultIfEmpty(Count > 0 ? this[0] : Point3d.Unset).First();
    }
}

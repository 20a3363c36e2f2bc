// Stand-in for RhinoCommon (the Rhino host): surfaces, breps made of planar polygon faces, and extrusions.
using System.Collections;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>A planar surface: a plane frame with a u and v domain.</summary>
    public class Surface : GeometryBase
    {
        internal Plane Frame;
        internal Interval U, V;
        internal Surface() { }
        public Interval Domain(int direction) => direction == 0 ? U : V;
        public Point3d PointAt(double u, double v) => Frame.PointAt(u, v);
        public Vector3d NormalAt(double u, double v) => Frame.ZAxis;
        /// <summary>
        /// Always true, with the tolerance unused, so an extrusion also reports its frame plane;
        /// RhinoCommon returns false for a surface that is not planar within the tolerance.
        /// </summary>
        public bool TryGetPlane(out Plane plane, double tolerance) { plane = Frame; return true; }
        public override bool HasBrepForm => true;
        internal virtual List<List<Point3d>> LoopPts() => new() { new List<Point3d> { Frame.PointAt(U.T0, V.T0), Frame.PointAt(U.T1, V.T0), Frame.PointAt(U.T1, V.T1), Frame.PointAt(U.T0, V.T1) } };
        internal override IEnumerable<Point3d> Points() => LoopPts()[0];
        internal override void Xf(Transform x)
        {
            var o = x * Frame.Origin;
            Frame = new Plane(o, x * (Frame.Origin + Frame.XAxis) - o, x * (Frame.Origin + Frame.YAxis) - o);
        }
        internal override GeometryBase Copy() => MemberwiseClone() as Surface;
    }

    public class PlaneSurface : Surface
    {
        internal PlaneSurface(Plane plane, Interval xExtents, Interval yExtents) { Frame = plane; U = xExtents; V = yExtents; }
    }

    public enum BrepLoopType { Outer = 1, Inner = 2 }

    public class BrepLoop
    {
        internal BrepLoop(List<Point3d> points, BrepLoopType type) { Pts = points; LoopType = type; }
        internal readonly List<Point3d> Pts;
        public BrepLoopType LoopType { get; }
        public Curve To3dCurve() => new PolylineCurve(Pts.Append(Pts[0]));
    }

    /// <summary>A planar face: an outer loop and holes, counter-clockwise about its normal (holes clockwise).</summary>
    public class BrepFace : Surface
    {
        internal List<Point3d> Outer;
        internal List<List<Point3d>> Holes;
        internal BrepFace(List<Point3d> outer, IEnumerable<List<Point3d>> holes, Vector3d? normal = null)
        {
            Outer = outer; Holes = holes.ToList();
            var n = normal ?? Poly.Normal(outer);
            if (Poly.Normal(Outer) * n < 0) Outer.Reverse();
            foreach (var h in Holes) if (Poly.Normal(h) * n > 0) h.Reverse();
            Fit();
        }
        internal void Fit()
        {
            var n = Poly.Normal(Outer);
            var k = Enumerable.Range(0, Outer.Count).FirstOrDefault(i => Outer[i].DistanceTo(Outer[(i + 1) % Outer.Count]) > 1e-12);
            var x = Outer[(k + 1) % Outer.Count] - Outer[k];
            Frame = new Plane(Outer[0], x, Vector3d.CrossProduct(n, x));
            (U, V) = Poly.Extents(Frame, Outer);
        }
        public BrepLoop OuterLoop => new(Outer, BrepLoopType.Outer);
        public BrepLoopList Loops => new(Holes.Select(h => new BrepLoop(h, BrepLoopType.Inner)).Prepend(OuterLoop));
        internal override List<List<Point3d>> LoopPts() => Holes.Prepend(Outer).ToList();
        internal double Area => Poly.Area(Outer) - Holes.Sum(Poly.Area);
        public Brep DuplicateFace(bool duplicateMeshes) => new(new[] { Clone() });
        /// <summary>The untrimmed plane under the face.</summary>
        public Surface DuplicateSurface() => new PlaneSurface(Frame, U, V);
        internal BrepFace Clone() => new(new List<Point3d>(Outer), Holes.Select(h => new List<Point3d>(h)));
        internal Point3d InteriorPoint()
        {
            var (pts, tris) = Poly.Triangulate(Outer, Holes, Frame.ZAxis);
            var t = tris.OrderByDescending(k => Vector3d.CrossProduct(pts[k[1]] - pts[k[0]], pts[k[2]] - pts[k[0]]).Length).First();
            return (pts[t[0]] + pts[t[1]] + pts[t[2]]) / 3;
        }
        internal void Flip() { Outer.Reverse(); foreach (var h in Holes) h.Reverse(); Fit(); }
        internal override IEnumerable<Point3d> Points() => Outer.Concat(Holes.SelectMany(h => h));
        internal override void Xf(Transform x)
        {
            for (var i = 0; i < Outer.Count; i++) Outer[i] = x * Outer[i];
            foreach (var h in Holes) for (var i = 0; i < h.Count; i++) h[i] = x * h[i];
            Fit();
        }
        internal override GeometryBase Copy() => Clone();
    }

    /// <summary>A straight edge with the number of face sides that use it.</summary>
    public class BrepEdge : Curve
    {
        internal BrepEdge(Point3d a, Point3d b, int valence) : base(new[] { a, b }) { Valence = valence; }
        internal readonly int Valence;
    }

    public class Brep : GeometryBase
    {
        internal List<BrepFace> F = new();
        internal Brep(IEnumerable<BrepFace> faces) { F.AddRange(faces); }
        public BrepFaceList Faces => new(this);
        public BrepSurfaceList Surfaces => new(this);
        public BrepLoopList Loops => new(F.SelectMany(f => f.Loops));
        public BrepEdgeList Edges
        {
            get
            {
                var map = new Dictionary<(string, string), (Point3d a, Point3d b, int n)>();
                foreach (var loop in F.SelectMany(f => f.LoopPts()))
                    for (var i = 0; i < loop.Count; i++)
                    {
                        Point3d a = loop[i], b = loop[(i + 1) % loop.Count];
                        string ka = Key(a), kb = Key(b);
                        var k = string.CompareOrdinal(ka, kb) < 0 ? (ka, kb) : (kb, ka);
                        map[k] = map.TryGetValue(k, out var e) ? (e.a, e.b, e.n + 1) : (a, b, 1);
                    }
                return new BrepEdgeList(map.Values.Select(e => new BrepEdge(e.a, e.b, e.n)).ToList());
            }
        }
        static string Key(Point3d p) => FormattableString.Invariant($"{Math.Round(p.X, 6)}|{Math.Round(p.Y, 6)}|{Math.Round(p.Z, 6)}");
        /// <summary>
        /// Any brep with at least one face counts as valid here; RhinoCommon's IsValid also checks
        /// the brep's topology and geometry.
        /// </summary>
        public override bool IsValid => F.Count > 0;
        public bool IsSurface => F.Count == 1;
        /// <summary>Closed when every edge is shared by exactly two face sides.</summary>
        public bool IsSolid => F.Count > 1 && Edges.All(e => e.Valence == 2);
        public override bool HasBrepForm => true;
        public double GetArea() => F.Sum(f => f.Area);
        public double GetVolume() => Math.Abs(VolumeMassProperties.SignedVolume(this));
        public Brep DuplicateBrep() => new(F.Select(f => f.Clone()));
        public Point3d[] DuplicateVertices() => Point3d.CullDuplicates(F.SelectMany(f => f.Points()), RhinoMath.ZeroTolerance);
        public Curve[] DuplicateEdgeCurves() => DuplicateEdgeCurves(false);
        public Curve[] DuplicateEdgeCurves(bool nakedOnly) => Edges.Where(e => !nakedOnly || e.Valence == 1).Select(e => (Curve)new LineCurve(e.PointAtStart, e.PointAtEnd)).ToArray();
        public void Flip() { foreach (var f in F) f.Flip(); }

        /// <summary>Ray parity against the faces; a point within tolerance of a face counts as inside unless strictlyIn.</summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            if (!IsSolid) return false;
            if (OnFace(point, tolerance)) return !strictlyIn;
            var dir = new Vector3d(0.5773, 0.3127, 0.7547);
            var hits = 0;
            foreach (var f in F)
            {
                var den = dir * f.Frame.ZAxis;
                if (Math.Abs(den) < 1e-12) continue;
                var t = (f.Frame.Origin - point) * f.Frame.ZAxis / den;
                if (t > 0 && Poly.InsideFace(point + dir * t, f.LoopPts(), f.Frame, 0)) hits++;
            }
            return hits % 2 == 1;
        }

        public Point3d ClosestPoint(Point3d testPoint)
        {
            Point3d best = Point3d.Unset; var d = double.MaxValue;
            foreach (var f in F)
            {
                var q = f.Frame.ClosestPoint(testPoint);
                if (!Poly.InsideFace(q, f.LoopPts(), f.Frame, 0))
                    q = f.LoopPts().SelectMany(l => l.Select((p, i) => new Line(p, l[(i + 1) % l.Count]).ClosestPoint(testPoint, true))).OrderBy(p => p.DistanceTo(testPoint)).First();
                if (q.DistanceTo(testPoint) < d) { d = q.DistanceTo(testPoint); best = q; }
            }
            return best;
        }

        /// <summary>Cuts away the part on the positive side of the plane and returns the rest (open).</summary>
        public Brep[] Trim(Plane cutter, double tolerance)
        {
            var kept = new List<BrepFace>();
            foreach (var f in F)
            {
                var loops = f.LoopPts().Select(l => ClipLoop(l, cutter, tolerance)).ToList();
                if (loops[0].Count >= 3) kept.Add(new BrepFace(loops[0], loops.Skip(1).Where(h => h.Count >= 3), f.Frame.ZAxis));
            }
            return kept.Count == 0 || kept.Count == F.Count && kept.Sum(k => k.Area) >= GetArea() - tolerance ? new Brep[0] : new[] { new Brep(kept) };
        }

        static List<Point3d> ClipLoop(List<Point3d> loop, Plane plane, double tol)
        {
            var r = new List<Point3d>();
            for (var i = 0; i < loop.Count; i++)
            {
                Point3d a = loop[i], b = loop[(i + 1) % loop.Count];
                double da = plane.DistanceTo(a), db = plane.DistanceTo(b);
                if (da <= tol) r.Add(a);
                if (da < -tol && db > tol || da > tol && db < -tol) r.Add(a + (b - a) * (da / (da - db)));
            }
            return Poly.Open(r);
        }

        /// <summary>Closes each planar hole (a loop of naked edges) with a face.</summary>
        public Brep CapPlanarHoles(double tolerance)
        {
            var naked = Edges.Where(e => e.Valence == 1).Select(e => new Line(e.PointAtStart, e.PointAtEnd)).ToList();
            if (naked.Count == 0) return null;
            var r = DuplicateBrep();
            foreach (var pl in Poly.Chain(naked, tolerance).Where(p => p.IsClosed))
            {
                var c = new PolylineCurve(pl);
                if (!c.TryGetPlane(out _, tolerance)) return null;
                r.F.Add(new BrepFace(Poly.Open(pl), Enumerable.Empty<List<Point3d>>()));
            }
            if (!r.IsSolid) return null;
            var size = r.GetBoundingBox(true).Diagonal.Length;
            foreach (var f in r.F.Skip(F.Count))
                if (!r.IsPointInside(f.InteriorPoint() - f.Frame.ZAxis * (size * 1e-4), 0, true)) f.Flip();
            return r;
        }

        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);

        /// <summary>One planar face per outer loop, with the loops nested in it as holes; null when no loop is closed and planar.</summary>
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            var loops = inputLoops.Where(c => c != null && c.IsClosed && c.TryGetPlane(out _, Math.Max(tolerance, 1e-9))).Select(c => Poly.Open(c.P)).Where(l => l.Count >= 3)
                .OrderByDescending(Poly.Area).ToList();
            if (loops.Count == 0) return null;
            var faces = new List<(List<Point3d> outer, List<List<Point3d>> holes, Plane pl)>();
            foreach (var l in loops)
            {
                var host = faces.LastOrDefault(f => Math.Abs(f.pl.DistanceTo(l[0])) <= Math.Max(tolerance, 1e-9) && Poly.Inside(l[0], f.outer, f.pl, 0, out _) && !f.holes.Any(h => Poly.Inside(l[0], h, f.pl, 0, out _)));
                if (host.outer != null) host.holes.Add(l);
                else faces.Add((l, new List<List<Point3d>>(), new Plane(l[0], Poly.Normal(l))));
            }
            return faces.Select(f => new Brep(new[] { new BrepFace(f.outer, f.holes) })).ToArray();
        }

        public static Brep CreateFromSurface(Surface surface) => new(new[] { surface is BrepFace f ? f.Clone() : new BrepFace(surface.LoopPts()[0], Enumerable.Empty<List<Point3d>>(), surface.Frame.ZAxis) });
        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance) =>
            new(new[] { new BrepFace(Poly.Open(new[] { corner1, corner2, corner3, corner4 }), Enumerable.Empty<List<Point3d>>()) });
        /// <summary>A closed box with outward faces.</summary>
        public static Brep CreateFromBox(BoundingBox box)
        {
            var c = box.GetCorners();
            int[][] q = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            var b = new Brep(q.Select(f => new BrepFace(f.Select(i => c[i]).ToList(), Enumerable.Empty<List<Point3d>>())));
            if (VolumeMassProperties.SignedVolume(b) < 0) b.Flip();
            return b;
        }

        /// <summary>One planar face per mesh face.</summary>
        public static Brep CreateFromMesh(Mesh mesh, bool trimmedTriangles) =>
            new(mesh.Faces.Select(f => new BrepFace(f.Corners.Select(k => (Point3d)mesh.Vertices[k]).ToList(), Enumerable.Empty<List<Point3d>>())));

        /// <summary>Breps that share a vertex (within tolerance), directly or through others, become one brep.</summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            // Faces of grouped breps are pooled as they are, with no edges matched or merged;
            // RhinoCommon joins breps only along edges that coincide within the tolerance.
            var groups = new List<List<Brep>>();
            foreach (var b in brepsToJoin)
            {
                var bv = b.DuplicateVertices();
                var touching = groups.Where(g => g.Any(o => o.DuplicateVertices().Any(p => bv.Any(q => p.DistanceTo(q) <= tolerance)))).ToList();
                groups.RemoveAll(touching.Contains);
                groups.Add(touching.SelectMany(g => g).Append(b).ToList());
            }
            return groups.Select(g => new Brep(g.SelectMany(x => x.F.Select(f => f.Clone())))).ToArray();
        }

        public static Brep TryConvertBrep(GeometryBase geometry) => geometry switch
        {
            Brep b => b,
            Extrusion e => e.ToBrep(),
            Surface s => CreateFromSurface(s),
            Mesh m => CreateFromMesh(m, true),
            _ => null
        };

        /// <summary>Booleans are not rebuilt: a brep no cutter touches is kept, one a cutter holds whole is dropped, and any
        /// other overlap gives null, as a failed boolean does.</summary>
        public static Brep[] CreateBooleanDifference(IEnumerable<Brep> firstBreps, IEnumerable<Brep> secondBreps, double tolerance)
        {
            var r = new List<Brep>();
            foreach (var b in firstBreps)
            {
                var cutters = secondBreps.Where(c => BoundingBox.Intersection(b.GetBoundingBox(true), c.GetBoundingBox(true)).IsValid).ToList();
                var bv = b.DuplicateVertices();
                if (cutters.Any(c => bv.All(p => c.Holds(p, tolerance)))) continue;
                if (cutters.Any(c => Intersect.Intersection.BrepBrep(b, c, tolerance, out var cs, out var ps) && cs.Length + ps.Length > 0
                    || c.DuplicateVertices().Any(p => b.Holds(p, tolerance)) || bv.Any(p => c.Holds(p, tolerance)))) return null;
                r.Add(b.DuplicateBrep());
            }
            return r.ToArray();
        }

        /// <summary>Inside a solid, or on one of the faces of an open brep.</summary>
        bool Holds(Point3d p, double tol) => IsSolid ? IsPointInside(p, tol, false) : OnFace(p, tol);
        bool OnFace(Point3d p, double tol) => F.Any(f => Math.Abs(f.Frame.DistanceTo(p)) <= tol && Poly.InsideFace(f.Frame.ClosestPoint(p), f.LoopPts(), f.Frame, tol));

        internal override IEnumerable<Point3d> Points() => F.SelectMany(f => f.Points());
        internal override void Xf(Transform x) { foreach (var f in F) f.Xf(x); }
        internal override GeometryBase Copy() => DuplicateBrep();
    }

    /// <summary>A closed planar polyline profile swept along a straight path.</summary>
    public class Extrusion : Surface
    {
        internal List<Point3d> Profile;
        internal Vector3d Path;
        internal bool Capped;
        internal Extrusion(IEnumerable<Point3d> profile, Vector3d path, bool cap)
        {
            Profile = Poly.Open(profile); Path = path; Capped = cap;
            if (Poly.Normal(Profile) * Path < 0) Profile.Reverse();
            Frame = new Plane(Profile[0], Path); (U, V) = Poly.Extents(Frame, Profile);
        }
        public static Extrusion Create(Curve planarCurve, double height, bool cap)
        {
            if (planarCurve == null || !planarCurve.IsClosed || !planarCurve.TryGetPlane(out _)) return null;
            var n = Poly.Normal(planarCurve.P); n.Unitize();
            return new Extrusion(planarCurve.P, n * height, cap);
        }
        public Brep ToBrep()
        {
            var none = Enumerable.Empty<List<Point3d>>();
            var n = Profile.Count;
            var faces = Enumerable.Range(0, n).Select(i => new BrepFace(new List<Point3d> { Profile[i], Profile[(i + 1) % n], Profile[(i + 1) % n] + Path, Profile[i] + Path }, none)).ToList();
            if (Capped)
            {
                faces.Add(new BrepFace(Enumerable.Reverse(Profile).ToList(), none));
                faces.Add(new BrepFace(Profile.Select(p => p + Path).ToList(), none));
            }
            return new Brep(faces);
        }
        internal override List<List<Point3d>> LoopPts() => new() { Profile };
        internal override IEnumerable<Point3d> Points() => Profile.Concat(Profile.Select(p => p + Path));
        internal override void Xf(Transform x)
        {
            var end = Profile.Select(p => x * (p + Path)).ToList();
            for (var i = 0; i < Profile.Count; i++) Profile[i] = x * Profile[i];
            Path = end[0] - Profile[0];
        }
        internal override GeometryBase Copy() => new Extrusion(Profile, Path, Capped);
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepLoopList : IEnumerable<BrepLoop>
    {
        readonly List<BrepLoop> loops;
        internal BrepLoopList(IEnumerable<BrepLoop> l) { loops = l.ToList(); }
        public int Count => loops.Count;
        public IEnumerator<BrepLoop> GetEnumerator() => loops.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepFaceList : IEnumerable<BrepFace>
    {
        readonly Brep brep;
        internal BrepFaceList(Brep b) { brep = b; }
        public int Count => brep.F.Count;
        public BrepFace this[int index] => brep.F[index];
        public IEnumerator<BrepFace> GetEnumerator() => brep.F.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepSurfaceList : IEnumerable<Surface>
    {
        readonly Brep brep;
        internal BrepSurfaceList(Brep b) { brep = b; }
        public int Count => brep.F.Count;
        public IEnumerator<Surface> GetEnumerator() => brep.F.Cast<Surface>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepEdgeList : IEnumerable<BrepEdge>
    {
        readonly List<BrepEdge> edges;
        internal BrepEdgeList(List<BrepEdge> e) { edges = e; }
        public IEnumerator<BrepEdge> GetEnumerator() => edges.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

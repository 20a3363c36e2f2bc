// Stand-in for RhinoCommon (the Rhino host): planar polygon arithmetic behind breps, meshes and intersections.
namespace Rhino.Geometry
{
    internal static class Poly
    {
        /// <summary>Newell normal of a loop (open or closed); its length is twice the loop's area.</summary>
        public static Vector3d Normal(IList<Point3d> loop)
        {
            var n = new Vector3d();
            for (var i = 0; i < loop.Count; i++)
            {
                Point3d a = loop[i], b = loop[(i + 1) % loop.Count];
                n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            return n;
        }

        /// <summary>The u and v ranges the points span in the plane.</summary>
        public static (Interval u, Interval v) Extents(Plane plane, IEnumerable<Point3d> pts)
        {
            var c = pts.Select(p => Coord(plane, p)).ToList();
            return (new Interval(c.Min(q => q.x), c.Max(q => q.x)), new Interval(c.Min(q => q.y), c.Max(q => q.y)));
        }

        public static List<Point3d> Open(IEnumerable<Point3d> pts)
        {
            var l = new List<Point3d>();
            foreach (var p in pts) if (l.Count == 0 || l[l.Count - 1].DistanceTo(p) > RhinoMath.ZeroTolerance) l.Add(p);
            if (l.Count > 1 && l[0].DistanceTo(l[l.Count - 1]) <= RhinoMath.ZeroTolerance) l.RemoveAt(l.Count - 1);
            return l;
        }

        /// <summary>Signed triangles fanned from the first vertex; summed over a loop they give its exact area and centroid.</summary>
        public static IEnumerable<(Point3d a, Point3d b, Point3d c)> Fan(IList<Point3d> loop)
        {
            for (var i = 1; i + 1 < loop.Count; i++) yield return (loop[0], loop[i], loop[i + 1]);
        }

        public static double Area(IList<Point3d> loop) => Normal(loop).Length / 2;

        /// <summary>Even-odd point-in-polygon test in the loop's plane; onBoundary is set when within tol of an edge.</summary>
        public static bool Inside(Point3d p, IList<Point3d> loop, Plane plane, double tol, out bool onBoundary)
        {
            onBoundary = false;
            plane.ClosestParameter(p, out var x, out var y);
            var inside = false;
            for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
            {
                if (new Line(loop[j], loop[i]).ClosestPoint(plane.ClosestPoint(p), true).DistanceTo(plane.ClosestPoint(p)) <= tol) onBoundary = true;
                plane.ClosestParameter(loop[i], out var xi, out var yi);
                plane.ClosestParameter(loop[j], out var xj, out var yj);
                if (yi > y != yj > y && x < (xj - xi) * (y - yi) / (yj - yi) + xi) inside = !inside;
            }
            return inside || onBoundary;
        }

        /// <summary>Ear-clipping triangulation of an outer loop with holes bridged in; indices into the returned point list.</summary>
        public static (List<Point3d> pts, List<int[]> tris) Triangulate(List<Point3d> outer, IEnumerable<List<Point3d>> holes, Vector3d normal)
        {
            var plane = new Plane(outer[0], normal);
            var ring = new List<Point3d>(outer);
            if (Normal(ring) * normal < 0) ring.Reverse();
            foreach (var h0 in holes.OrderByDescending(h => h.Max(q => Coord(plane, q).x)))
            {
                var h = new List<Point3d>(h0);
                if (Normal(h) * normal > 0) h.Reverse();
                var hi = Enumerable.Range(0, h.Count).OrderByDescending(i => Coord(plane, h[i]).x).First();
                var oi = Enumerable.Range(0, ring.Count).Where(i => !Crosses(ring, h, ring[i], h[hi], plane)).OrderBy(i => ring[i].DistanceTo(h[hi])).DefaultIfEmpty(0).First();
                var bridge = Enumerable.Range(0, h.Count + 1).Select(k => h[(hi + k) % h.Count]).Append(ring[oi]).ToList();
                ring.InsertRange(oi + 1, bridge);
            }
            var idx = Enumerable.Range(0, ring.Count).ToList();
            var tris = new List<int[]>();
            for (var guard = 0; idx.Count > 3 && guard < 10 * ring.Count * ring.Count; guard++)
            {
                var found = false;
                for (var k = 0; k < idx.Count && !found; k++)
                {
                    int a = idx[(k + idx.Count - 1) % idx.Count], b = idx[k], c = idx[(k + 1) % idx.Count];
                    if (Vector3d.CrossProduct(ring[b] - ring[a], ring[c] - ring[b]) * normal <= 1e-14) continue;
                    if (idx.Any(m => m != a && m != b && m != c && ring[m] != ring[a] && ring[m] != ring[b] && ring[m] != ring[c] && InTriangle(ring[m], ring[a], ring[b], ring[c], normal))) continue;
                    tris.Add(new[] { a, b, c }); idx.RemoveAt(k); found = true;
                }
                if (!found) { tris.Add(new[] { idx[idx.Count - 1], idx[0], idx[1] }); idx.RemoveAt(0); }
            }
            if (idx.Count == 3) tris.Add(idx.ToArray());
            return (ring, tris.Where(t => Vector3d.CrossProduct(ring[t[1]] - ring[t[0]], ring[t[2]] - ring[t[0]]).Length > 1e-14).ToList());
        }

        static (double x, double y) Coord(Plane pl, Point3d p) { pl.ClosestParameter(p, out var x, out var y); return (x, y); }

        static bool Crosses(List<Point3d> ring, List<Point3d> hole, Point3d a, Point3d b, Plane pl)
        {
            foreach (var loop in new[] { ring, hole })
                for (var i = 0; i < loop.Count; i++)
                {
                    Point3d c = loop[i], d = loop[(i + 1) % loop.Count];
                    if (c == a || d == a || c == b || d == b) continue;
                    if (SegmentsCross(Coord(pl, a), Coord(pl, b), Coord(pl, c), Coord(pl, d))) return true;
                }
            return false;
        }

        static bool SegmentsCross((double x, double y) a, (double x, double y) b, (double x, double y) c, (double x, double y) d)
        {
            double O((double x, double y) p, (double x, double y) q, (double x, double y) r) => (q.x - p.x) * (r.y - p.y) - (q.y - p.y) * (r.x - p.x);
            return O(a, b, c) * O(a, b, d) < 0 && O(c, d, a) * O(c, d, b) < 0;
        }

        static bool InTriangle(Point3d p, Point3d a, Point3d b, Point3d c, Vector3d n) =>
            Vector3d.CrossProduct(b - a, p - a) * n >= 0 && Vector3d.CrossProduct(c - b, p - b) * n >= 0 && Vector3d.CrossProduct(a - c, p - c) * n >= 0;

        /// <summary>Splits a triangle until no edge is longer than maxEdge.</summary>
        public static IEnumerable<Point3d[]> Refine(Point3d a, Point3d b, Point3d c, double maxEdge)
        {
            if (maxEdge <= 0) return new[] { new[] { a, b, c } };
            var n = (int)Math.Ceiling(Math.Max(a.DistanceTo(b), Math.Max(b.DistanceTo(c), c.DistanceTo(a))) / maxEdge - 1e-9);
            if (n <= 1) return new[] { new[] { a, b, c } };
            var r = new List<Point3d[]>();
            Point3d P(int i, int j) => a + (b - a) * ((double)i / n) + (c - a) * ((double)j / n);
            for (var i = 0; i < n; i++)
                for (var j = 0; i + j < n; j++)
                {
                    r.Add(new[] { P(i, j), P(i + 1, j), P(i, j + 1) });
                    if (i + j + 1 < n) r.Add(new[] { P(i + 1, j), P(i + 1, j + 1), P(i, j + 1) });
                }
            return r;
        }

        /// <summary>Parameters along line where it runs inside a planar face (loops), as intervals; boundary counts as inside.</summary>
        public static List<Interval> Clip(Point3d o, Vector3d dir, List<List<Point3d>> loops, Plane plane, double tol)
        {
            var ts = new List<double>();
            foreach (var loop in loops)
                for (var i = 0; i < loop.Count; i++)
                {
                    Point3d a = loop[i], b = loop[(i + 1) % loop.Count];
                    var side = Vector3d.CrossProduct(dir, plane.ZAxis);
                    double da = (a - o) * side, db = (b - o) * side;
                    if (Math.Abs(da) <= tol * side.Length) ts.Add((a - o) * dir / dir.SquareLength);
                    if (da * db < 0 && Math.Abs(da) > tol * side.Length && Math.Abs(db) > tol * side.Length)
                        ts.Add((a + (b - a) * (da / (da - db)) - o) * dir / dir.SquareLength);
                }
            ts = ts.OrderBy(t => t).ToList();
            var r = new List<Interval>();
            for (var i = 0; i + 1 < ts.Count; i++)
            {
                if ((ts[i + 1] - ts[i]) * dir.Length <= tol) continue;
                var mid = o + dir * ((ts[i] + ts[i + 1]) / 2);
                if (InsideFace(mid, loops, plane, tol))
                {
                    if (r.Count > 0 && Math.Abs(r[r.Count - 1].T1 - ts[i]) * dir.Length <= tol) r[r.Count - 1] = new Interval(r[r.Count - 1].T0, ts[i + 1]);
                    else r.Add(new Interval(ts[i], ts[i + 1]));
                }
            }
            if (r.Count == 0 && ts.Count > 0 && InsideFace(o + dir * ts[0], loops, plane, tol)) r.Add(new Interval(ts[0], ts[0]));
            return r;
        }

        public static bool InsideFace(Point3d p, List<List<Point3d>> loops, Plane plane, double tol)
        {
            if (!Inside(p, loops[0], plane, tol, out _)) return false;
            foreach (var h in loops.Skip(1))
                if (Inside(p, h, plane, tol, out var onB) && !onB) return false;
            return true;
        }

        /// <summary>Chains segments into polylines joined end to end.</summary>
        public static List<Polyline> Chain(List<Line> segments, double tol)
        {
            var segs = new List<Line>();
            foreach (var s in segments)
                if (s.Length > tol && !segs.Any(q => q.From.DistanceTo(s.From) <= tol && q.To.DistanceTo(s.To) <= tol || q.From.DistanceTo(s.To) <= tol && q.To.DistanceTo(s.From) <= tol)) segs.Add(s);
            var r = new List<Polyline>();
            while (segs.Count > 0)
            {
                var pl = new Polyline { segs[0].From, segs[0].To }; segs.RemoveAt(0);
                for (var grown = true; grown;)
                {
                    grown = false;
                    for (var i = 0; i < segs.Count && !grown; i++)
                    {
                        var s = segs[i];
                        if (s.From.DistanceTo(pl.Last) <= tol) pl.Add(s.To);
                        else if (s.To.DistanceTo(pl.Last) <= tol) pl.Add(s.From);
                        else if (s.To.DistanceTo(pl.First) <= tol) pl.Insert(0, s.From);
                        else if (s.From.DistanceTo(pl.First) <= tol) pl.Insert(0, s.To);
                        else continue;
                        segs.RemoveAt(i); grown = true;
                    }
                }
                if (pl.Count > 3 && pl.First.DistanceTo(pl.Last) <= tol) pl[pl.Count - 1] = pl[0];
                r.Add(pl);
            }
            return r;
        }
    }
}

// Stand-in for RhinoCommon (the Rhino host): intersections of planar breps, planes, meshes, rays and polyline curves.
using System.Collections;

namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        public Point3d PointA { get; internal set; }
    }

    public class CurveIntersections : IEnumerable<IntersectionEvent>
    {
        readonly List<IntersectionEvent> events;
        internal CurveIntersections(List<IntersectionEvent> e) { events = e; }
        public IEnumerator<IntersectionEvent> GetEnumerator() => events.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class Intersection
    {
        /// <summary>Section of each face by the plane (faces lying in the plane give their outline through the faces around them), joined into curves.</summary>
        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            var segs = new List<Line>(); var pts = new List<Point3d>();
            foreach (var f in brep.F)
            {
                var dir = Vector3d.CrossProduct(f.Frame.ZAxis, plane.ZAxis);
                if (dir.Length < 1e-9) continue;
                dir.Unitize();
                var o = LinePoint(f.Frame, plane, dir);
                foreach (var iv in Poly.Clip(o, dir, f.LoopPts(), f.Frame, tolerance))
                    if (iv.Length <= tolerance) pts.Add(o + dir * iv.T0); else segs.Add(new Line(o + dir * iv.T0, o + dir * iv.T1));
            }
            Finish(segs, pts, tolerance, out intersectionCurves, out intersectionPoints);
            return true;
        }

        /// <summary>Pairs of non-parallel faces meet along the line of their planes where it runs inside both.</summary>
        public static bool BrepBrep(Brep brepA, Brep brepB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            var segs = new List<Line>(); var pts = new List<Point3d>();
            foreach (var fa in brepA.F)
                foreach (var fb in brepB.F)
                {
                    var dir = Vector3d.CrossProduct(fa.Frame.ZAxis, fb.Frame.ZAxis);
                    if (dir.Length < 1e-9) continue;
                    dir.Unitize();
                    var o = LinePoint(fa.Frame, fb.Frame, dir);
                    var ia = Poly.Clip(o, dir, fa.LoopPts(), fa.Frame, tolerance);
                    if (ia.Count == 0) continue;
                    foreach (var a in ia)
                        foreach (var b in Poly.Clip(o, dir, fb.LoopPts(), fb.Frame, tolerance))
                        {
                            double t0 = Math.Max(a.T0, b.T0), t1 = Math.Min(a.T1, b.T1);
                            if (t1 - t0 > tolerance) segs.Add(new Line(o + dir * t0, o + dir * t1));
                            else if (t1 - t0 >= -tolerance) pts.Add(o + dir * ((t0 + t1) / 2));
                        }
                }
            Finish(segs, pts, tolerance, out intersectionCurves, out intersectionPoints);
            return true;
        }

        static Point3d LinePoint(Plane a, Plane b, Vector3d dir)
        {
            var inA = Vector3d.CrossProduct(dir, a.ZAxis);
            var den = inA * b.ZAxis;
            return a.Origin + inA * ((b.Origin - a.Origin) * b.ZAxis / den);
        }

        static void Finish(List<Line> segs, List<Point3d> pts, double tol, out Curve[] curves, out Point3d[] points)
        {
            var chains = Poly.Chain(segs, tol);
            curves = chains.Select(c => (Curve)new PolylineCurve(c)).ToArray();
            points = Point3d.CullDuplicates(pts.Where(p => !chains.Any(c => c.ClosestPoint(p).DistanceTo(p) <= tol)), tol);
        }

        /// <summary>Parameter along the ray (in units of its direction) of the first face hit, or a negative number.</summary>
        public static double MeshRay(Mesh mesh, Ray3d ray) => MeshRay(mesh, ray, out _);

        /// <summary>As MeshRay, also giving the index of the face hit (none when nothing is hit).</summary>
        public static double MeshRay(Mesh mesh, Ray3d ray, out int[] meshFaceIndices)
        {
            var best = double.MaxValue; var face = -1;
            foreach (var t in mesh.Triangles())
            {
                var h = RayTriangle(ray, t.a, t.b, t.c);
                if (h >= 0 && h < best) { best = h; face = t.face; }
            }
            meshFaceIndices = face < 0 ? new int[0] : new[] { face };
            return face < 0 ? -1 : best;
        }

        internal static double RayTriangle(Ray3d ray, Point3d a, Point3d b, Point3d c)
        {
            Vector3d e1 = b - a, e2 = c - a, p = Vector3d.CrossProduct(ray.Direction, e2);
            var det = e1 * p;
            if (Math.Abs(det) < 1e-14) return -1;
            var s = ray.Position - a;
            var u = s * p / det;
            if (u < 0 || u > 1) return -1;
            var q = Vector3d.CrossProduct(s, e1);
            var v = ray.Direction * q / det;
            if (v < 0 || u + v > 1) return -1;
            var t = e2 * q / det;
            return t >= 0 ? t : -1;
        }

        /// <summary>Parameters of the closest points of the two lines; true when they lie within tolerance (and on the segments when finiteSegments).</summary>
        public static bool LineLine(Line lineA, Line lineB, out double a, out double b, double tolerance, bool finiteSegments)
        {
            Vector3d u = lineA.Direction, v = lineB.Direction, w = lineA.From - lineB.From;
            double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w, den = uu * vv - uv * uv;
            if (Math.Abs(den) < 1e-14 * uu * vv) { a = 0; b = vv > 0 ? vw / vv : 0; }
            else { a = (uv * vw - vv * uw) / den; b = (uu * vw - uv * uw) / den; }
            if (finiteSegments)
            {
                a = Math.Max(0, Math.Min(1, a)); b = Math.Max(0, Math.Min(1, lineB.ClosestParameter(lineA.PointAt(a))));
                a = Math.Max(0, Math.Min(1, lineA.ClosestParameter(lineB.PointAt(b))));
            }
            return lineA.PointAt(a).DistanceTo(lineB.PointAt(b)) <= Math.Max(tolerance, 1e-12);
        }

        /// <summary>Points where segments of the two polylines meet within tolerance.</summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            // overlapTolerance is unused, and overlapping segments give only single points;
            // RhinoCommon reports overlaps as overlap events with both ends.
            var r = new List<IntersectionEvent>();
            for (var i = 0; i + 1 < curveA.P.Count; i++)
                for (var j = 0; j + 1 < curveB.P.Count; j++)
                {
                    Line la = new(curveA.P[i], curveA.P[i + 1]), lb = new(curveB.P[j], curveB.P[j + 1]);
                    if (!LineLine(la, lb, out var a, out var b, tolerance, true)) continue;
                    var pa = la.PointAt(a);
                    if (!r.Any(e => e.PointA.DistanceTo(pa) <= tolerance)) r.Add(new IntersectionEvent { PointA = pa });
                }
            return new CurveIntersections(r);
        }
    }
}

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;
using Umi.RhinoServices.Extensions;

namespace Umi.Mobility
{
    internal static class Util
    {
        /// <summary>
        /// Returns the first endpoint of a that lies within eps of either endpoint of b, checking
        /// a.From before a.To. Null when the lines share no endpoint, so parallel or crossing lines
        /// fall through to a real intersection test.
        /// </summary>
        public static Point3d? CommonEndpoint(Line a, Line b, double eps)
        {
            if (a.From.EpsilonEquals(b.From, eps) || a.From.EpsilonEquals(b.To, eps)) {
                return a.From;
            }
            else if (a.To.EpsilonEquals(b.From, eps) || a.To.EpsilonEquals(b.To, eps)) {
                return a.To;
            }
            return null;
        }

        /// <summary>
        /// Breaks a curve into segments
        /// </summary>
        /// <param name="c">Acurve</param>
        /// <returns>The segments of the given curve as linear lines</returns>
        public static IEnumerable<Line> Segments(this Curve c)
        {
            if (c is LineCurve linc) {
                return new[] { linc.Line };
            }
            else if (c is PolylineCurve plc) {
                if (!plc.TryGetPolyline(out var poly)) {
                    throw new Exception("Could not extract a Polyline from a PolylineCurve");
                }
                return poly.GetSegments();
            }

            // Otherwise, approximate the curve with a polyline
            Curve poly2 = c.ToPolyline(0, 0, Math.PI, double.PositiveInfinity, 0, 0, 0, 0, true);
            if (poly2 is null) {
                // When conversion fails, fall back to a single chord from start to end. The length
                // check below then reports how much was lost.
                poly2 = new LineCurve(c.PointAtStart, c.PointAtEnd);
            }
            try {
                var original = c.GetLength();
                var approx = poly2.GetLength();
                var diff = Math.Abs(original - approx);
                // The warning fires at a fixed 100 units whatever the curve length. For example, a
                // 1000 long arc reduced to a 900 long chord gives a diff of 100 and is reported.
                if (diff >= 100) {
                    RhinoApp.WriteLine(
                        $"umi mobility: The length of an approximated street differed by {diff} meters from its original definition.");
                }
                // The recursion ends here because poly2 is always a polyline or line curve. The
                // segments are materialised as Line values before the finally block disposes
                // poly2.
                return Segments(poly2);
            }
            finally {
                poly2.Dispose();
            }
        }

        /// <summary>
        /// Extracts curves from objects, attempting to join degenerate breps
        /// </summary>
        /// <param name="objs">RhinoObjects</param>
        /// <param name="tol">Tolerance in the active model units</param>
        /// <returns>Curves that where stored directly or generated from the boundaries
        /// of the input geometry</returns>
        public static IEnumerable<Curve> ToCurves(this IEnumerable<RhinoObject> objs, double tol)
        {
            return objs.Select(o => {
                Curve c = o.Geometry as Curve;
                if (c is null && o.Geometry is Brep brp) {
                    // Only single-loop breps are turned into a boundary curve. Breps with holes or
                    // several faces' loops are skipped and yield no curve.
                    if (brp.Loops.Count == 1) {
                        var ecs = brp.DuplicateEdgeCurves(true);
                        // The join tolerance is slightly more than twice the model tolerance, so
                        // edges whose ends are each off by up to tol can still meet. The result is
                        // kept only if everything joins into exactly one curve.
                        var joined = Curve.JoinCurves(ecs, tol * 2.1);
                        if (joined.Length == 1) {
                            c = joined.Single();;
                        }
                    }
                }
                return c;
            }).Where(c => c is not null);
        }

        /// <summary>
        /// Finds the intersections of the lines, including the computed
        /// intersections and shared vertices.
        /// </summary>
        /// <param name="lines">Lines to find the intersections of</param>
        /// <param name="eps">Tolerance in model units</param>
        /// <returns>All the coinciding line endpoints and line-line intersections</returns>
        public static Point3d[] FindIntersections(this IList<Line> lines, double eps)
        {
            if (lines.Count < 2) {
                return new Point3d[0];
            }
            var tempPts = new List<Point3d>();

            // Check all lines for intersections
            for (var i = 0; i < lines.Count; i++) {
                for (var j = i + 1; j < lines.Count; j++) {
                    // Check common edge vertices: Less expensive
                    var maybeCommonV = CommonEndpoint(lines[i], lines[j], eps);
                    if (maybeCommonV is Point3d commonV) {
                        tempPts.Add(commonV);
                        // A shared endpoint is taken as the crossing and the computed intersection
                        // is skipped, so touching segments are not counted twice.
                        continue;
                    }

                    // Calculate intersections
                    if (Intersection.LineLine(lines[i], lines[j], out var am, out var bm, eps, true)) {
                        // Check if its at an end of the line
                        var a = lines[i].PointAt(am);
                        // With finite segments the closest parameters can still lie on skew lines
                        // that never meet. The point is kept only if both lines reach the same
                        // spot within eps.
                        if (a.EpsilonEquals(lines[j].PointAt(bm), eps)) {
                            var ptm = lines[i].PointAt(am);
                            tempPts.Add(ptm);
                        }
                    }
                }
            }
            // The same vertex is added once for each pair of lines meeting there, for example
            // three times where three lines meet. Culling within eps collapses these to one point.
            return Point3d.CullDuplicates(tempPts, eps);
        }

        /// <summary>
        /// Finds intersections of the streets
        /// </summary>
        /// <param name="streets">Streets to get intersections of </param>
        /// <param name="eps">Tolerance in model units</param>
        /// <returns>Points in 3D model space of street intersections</returns>
        public static IEnumerable<Point3d> GetIntersections(IList<Curve> streets, double eps)
        {
            var ipts = new List<Point3d>();
            for (var i = 0; i < streets.Count; i++) {
                for (var j = i + 1; j < streets.Count; j++) {
                    // Always true because j starts at i + 1. Each unordered pair is tested once.
                    if (i != j) {
                        foreach (var ic in Intersection.CurveCurve(streets[i], streets[j], eps, eps)) {
                            ipts.Add(ic.PointA);
                        }
                    }
                }
            }
            // Distinct compares exact coordinates, so near-equal points from adjacent pairs are
            // not merged, unlike the eps cull used for lines.
            return ipts.Distinct();
        }

        public static List<TripSink> GetSinks(RhinoDoc doc, string layerName)
        {
            var maybeIndex = doc.Layers.FindName(layerName)?.Index;
            // Returns an empty list when the layer is missing, rather than failing. Only point
            // objects on the layer and its sublayers become sinks.
            if (maybeIndex is not int sinkLayer || sinkLayer < 0) {
                return new List<TripSink>();
            }

            return doc.LayerTreeObjects(sinkLayer, true)
                .Select(o => new { o.Id, Point = o.Geometry as Point })
                .Where(p => p.Point is not null)
                .Select(x => new TripSink {
                    Location = x.Point.Location,
                    GeneratingObjectId = x.Id
                })
                .ToList();
        }

        /// <summary>
        /// Finds the index of a point that is within eps distance of a given point
        /// </summary>
        /// <param name="points">Points to compare</param>
        /// <param name="point">Point to compare</param>
        /// <param name="eps">Distance in model units of how close the points can be</param>
        /// <returns>Index of a points or null</returns>
        public static int? IndexOfNear(this IList<Point3d> points, Point3d point, double eps)
        {
            for (var i = 0; i < points.Count; i++)
            {
                if (points[i].EpsilonEquals(point, eps))
                {
                    return i;
                }
            }
            return null;
        }

        public static IEnumerable<LineCurve> MakeSegments(LineCurve curve,
            ICollection<Point3d> splitAt, double eps)
        {
            // Split points farther than eps from the curve are dropped rather than snapped onto
            // it.
            Func<Point3d, double?> splitBy = (Point3d p) =>
            {
                if (!curve.ClosestPoint(p, out var t, eps))
                {
                    return null;
                }
                return t;
            };
            // If no split parameters remain, Split may return null or an empty array; the curve
            // is then its own single segment.
            var segments = curve.Split(splitAt.Select(splitBy).Where(p => p.HasValue).Select(p => p.Value));
            return segments == null || segments.Length == 0 ? new[] { curve } : segments.Cast<LineCurve>();
        }

        /// <summary>
        /// Gets the point along the given lines that is closest to this point
        /// </summary>
        /// <param name="p">Point to project</param>
        /// <param name="lines">Lines to project the point onto</param>
        /// <returns>The projection of the point onto the nearest line</returns>
        public static Point3d ProjectToNearestLine(this Point3d p, IEnumerable<Line> lines)
        {
            // The Any check enumerates lines once before the projection enumerates it again. A
            // lazy or single-pass sequence is read twice.
            if (!lines.Any())
            {
                throw new ArgumentException("No lines to project a point to", nameof(lines));
            }
            var sqrDists = lines.Select(s =>
            {
                // True limits the projection to the segment itself, so it may land on an endpoint.
                // Ties in distance go to the earliest line, since OrderBy is stable.
                var op = s.ClosestPoint(p, true);
                var sqrDist = (p - op).SquareLength;
                return new
                {
                    Projection = op,
                    SquareDistance = sqrDist
                };
            });
            return sqrDists
                .OrderBy(x => x.SquareDistance)
                .First().Projection;
        }
    }
}

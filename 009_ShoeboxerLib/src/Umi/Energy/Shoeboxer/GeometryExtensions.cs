/*
 * Splits Rhino curves into lists of segment curves and returns copies, so callers own every curve
 * they get back. The Curve overload switches on the runtime type of its argument. PolyCurves are
 * exploded into their pieces. Polyline-like curves, lines and arcs come back whole as one curve.
 * Any other curve is converted to NURBS and cut at its C1 discontinuities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Umi.Energy.Shoeboxer
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// These typed overloads are chosen by the compiler from the argument's static type, so
        /// they bypass the switch below; each lazily yields one duplicate.
        /// </summary>
        public static IEnumerable<Curve> Segments(this ArcCurve arcCurve)
        {
            yield return arcCurve.DuplicateCurve();
        }

        public static IEnumerable<Curve> Segments(this LineCurve lineCurve)
        {
            yield return lineCurve.DuplicateCurve();
        }

        public static IEnumerable<Curve> Segments(this PolylineCurve polylineCurve)
        {
            yield return polylineCurve.DuplicateCurve();
        }

        public static IList<Curve> Segments(this Curve curve)
        {
            switch (curve)
            {
                case PolyCurve p:
                    return Segments(p);
                case PolylineCurve pc:
                    return new[] {pc.DuplicateCurve()};
                // The PolyCurve and PolylineCurve cases come first in this switch, so only other
                // curve types reach this conversion to a PolylineCurve.
                case Curve _ when curve.TryGetPolyline(out Polyline plineResult):
                    return new[] {new PolylineCurve(plineResult)};
                case LineCurve lc:
                    return new[] {lc.DuplicateCurve()};
                case ArcCurve arc:
                    return new[] {arc.DuplicateCurve()};
                default:
                {
                    // ToList makes this lazy NURBS split eager, so it returns a list like the
                    // other branches.
                    return curve.ToNurbsCurve().Segments().ToList();
                }
            }
        }

        public static IEnumerable<Curve> Segments(this NurbsCurve nurbs)
        {
            if (nurbs is null)
            {
                yield break;
            }

            double t0 = nurbs.Domain.Min;
            double t1 = nurbs.Domain.Max;
            bool returnedSegment = false;
            // Each discontinuity found ends a span that starts at t0. Spans shorter than 1e-10 are
            // skipped, so a repeated parameter never yields a zero-length piece.
            while (nurbs.GetNextDiscontinuity(Continuity.C1_locus_continuous, t0, t1, out double tNext))
            {
                var interval = new Interval(t0, tNext);
                if (interval.Length < 1e-10)
                {
                    t0 = tNext;
                    continue;
                }

                Curve c = nurbs.DuplicateCurve();
                c = c.Trim(interval);
                if (c.IsValid)
                {
                    yield return c;
                    returnedSegment = true;
                }

                t0 = tNext;
            }

            // A curve with no discontinuity, or whose spans all trimmed to invalid curves, comes
            // back whole as one duplicate.
            if (!returnedSegment)
            {
                yield return nurbs.DuplicateCurve();
            }
        }

        public static IList<Curve> Segments(this PolyCurve polyCurve)
        {
            Curve[] curves = polyCurve.Explode();

            if (curves == null || curves.Length == 0)
            {
                return new Curve[] { };
            }

            try
            {
                return curves
                    .Select(s => s.DuplicateCurve())
                    .OfType<Curve>()
                    .ToList();
            }
            finally
            {
                // The exploded pieces are disposed only after their duplicates are built, so the
                // returned copies stay usable.
                foreach (Curve curve in curves)
                {
                    curve.Dispose();
                }
            }
        }
    }
}

/*
 * Converts Rhino curves, polylines and points to lists of Clipper integer points and back. Going
 * to Clipper, each X and Y is multiplied by scale and cast to long, which cuts off the fractional
 * part and drops Z. Coming back, values are multiplied by 1/scale and given the Z passed in. The
 * same scale must be used both ways, so a round trip keeps only the precision that scale allows.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using ClipperLib;
namespace ShoeboxerLib
{
    public class Converters
    {
      
        /// <summary>
        /// Each curve is converted separately through Curve2Clipper, so output paths match the
        /// input order one for one.
        /// </summary>
        public static List<List<IntPoint>> CurveList2ClipperList(List<Curve> Outlines, double scale)
        {
            List<List<IntPoint>> clipperOutlines = new List<List<IntPoint>>();
            for(int i = 0; i < Outlines.Count; i++)
            {
                clipperOutlines.Add(Curve2Clipper(Outlines[i], scale));
            }
            return clipperOutlines;
        }

        
        /// <summary>
        /// Passes scale, not its inverse, to Clipper2Curve, which does the division itself for each
        /// path.
        /// </summary>
        public static List<Curve> ClipperList2CurveList(List<List<IntPoint>> clipperPoly, double scale, double Z)
        {
            //IntPoint Rhino3dmConverter
            double invScale = 1 / scale;
            List<Curve> Outlines = new List<Curve>();
            for (int i = 0; i < clipperPoly.Count; i++)
            {
                Outlines.Add(Clipper2Curve(clipperPoly[i], scale, Z));
            }
            return Outlines;
        }

      
        /// <summary>
        /// Example with scale 1000: X = 1.23456 gives 1234.56, truncated to 1234, which
        /// Clipper2PtList turns back into 1.234. Negative values truncate toward zero, so -1.2345
        /// becomes -1234.
        /// </summary>
        public static List<IntPoint> PtList2Clipper(List<Point3d> pl, double scale)
        {
            //IntPoint Rhino3dmConverter
            // floating point number with a given invariant decimal multiplyer (scale)
            List<IntPoint> clipperPoly = new List<IntPoint>();
            for (int i = 0; i < pl.Count; i++)
            {
                clipperPoly.Add(new IntPoint((long)(pl[i].X * scale), (long)(pl[i].Y * scale)));
            }
            return clipperPoly;
        }

        public static List<Point3d> Clipper2PtList(List<IntPoint> clipperPoly, double scale, double Z)
        {
            //IntPoint Rhino3dmConverter
            double invScale = 1 / scale;
            List<Point3d> polyPts = new List<Point3d>();
            for (int i = 0; i < clipperPoly.Count; i++)
            {
                polyPts.Add(new Point3d(clipperPoly[i].X * invScale, clipperPoly[i].Y * invScale, Z));
            }
            return polyPts;
        }

        /// <summary>
        /// Appends the first point after the others so the returned polyline curve is closed; the
        /// list needs at least one point for pl[0] to exist.
        /// </summary>
        public static Rhino.Geometry.Curve Clipper2Curve(List<IntPoint> clipperPoly, double scale, double Z)
        {
            double invScale = 1 / scale;
            List<Point3d> polyPts = new List<Point3d>();
            for (int i = 0; i < clipperPoly.Count; i++)
            {
                polyPts.Add(new Point3d(clipperPoly[i].X * invScale, clipperPoly[i].Y * invScale, Z));
            }
            
            Polyline pl = new Polyline(polyPts);
            pl.Add(pl[0]);
            return pl.ToNurbsCurve();
        }

        public static List<IntPoint> Curve2Clipper(Curve Outline, double scale)
        {
            List<IntPoint> polyPts = new List<IntPoint>();
            // Samples the curve as a polyline using 0.8 radians as the largest angle between
            // segments and keeping the start point, with the other limits passed as zero.
            PolylineCurve pl = Outline.ToPolyline(0, 0, 0.8, 0, 0, 0, 0, 0, true);
            List<IntPoint> clipperOut = new List<IntPoint>();
            for (int i = 0; i < pl.PointCount; i++)
            {
                clipperOut.Add(new IntPoint((long)(pl.Point(i).X * scale), (long)(pl.Point(i).Y * scale)));
            }
            return clipperOut;
        }



        /**Begin Updated (16.06.2022)*/
        /// <summary>
        /// Converts a given list of polylines into a Clipper list with integer points with a given precision scale (i.e. multipliyer can take form of an invariant 
        /// floating point number with a given decimal multiplier (scale).
        /// </summary>
        /// <param name="Outlines"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static List<List<IntPoint>> PoylineList2ClipperList(List<Polyline> Outlines, double scale)
        {
            List<List<IntPoint>> clipperOutlines = new List<List<IntPoint>>();
            for (int i = 0; i < Outlines.Count; i++)
            {
                clipperOutlines.Add(Polyline2Clipper(Outlines[i], scale));
            }
            return clipperOutlines;
        }

        /// <summary>
        /// Points are taken in order as stored, without adding a closing point.
        /// </summary>
        public static List<IntPoint> Polyline2Clipper(Polyline pl, double scale)
        {
            List<IntPoint> outputPoly = new List<IntPoint>();
            for (int i = 0; i < pl.Count; i++)
            {
                outputPoly.Add(new IntPoint((long)(pl[i].X * scale), (long)(pl[i].Y * scale)));
            }
            return outputPoly;
        }

        
        /// <summary>
        /// Each path becomes its own closed polyline at height Z, in the order of the input list.
        /// </summary>
        public static List<Polyline> ClipperList2PolylineList(List<List<IntPoint>> clipperPoly, double scale, double Z)
        {
            // here 1 / scale gives back the original non-clipped floating point number
            double invScale = 1 / scale;
            List<Polyline> Outlines = new List<Polyline>();
            for (int i = 0; i < clipperPoly.Count; i++)
            {
                Outlines.Add(Clipper2Polyline(clipperPoly[i], scale, Z));
            }
            return Outlines;
        }
        /// <summary>
        /// Unlike Clipper2PtList, this closes the result by repeating the first point, so a Clipper
        /// path of n points yields a polyline of n + 1.
        /// </summary>
        public static Polyline Clipper2Polyline(List<IntPoint> clipperPoly, double scale, double Z)
        {
            // here 1 / scale gives back the original non-clipped floating point number
            double invScale = 1 / scale;
            List<Point3d> polyPts = new List<Point3d>();
            for (int i = 0; i < clipperPoly.Count; i++)
            {
                polyPts.Add(new Point3d(clipperPoly[i].X * invScale, clipperPoly[i].Y * invScale, Z));
            }
            Polyline pl = new Polyline(polyPts);
            pl.Add(pl[0]);
            return pl;
        }
    }
    /**End Updated (16.06.2022)*/
}

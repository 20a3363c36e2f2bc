/*
 * Splits a floor plate into perimeter and core regions and places facade sensors along its
 * exterior walls. buildCorePerimeter offsets the floor outline inward with Clipper, builds core
 * breps from the offset curves, and builds perimeter breps from the outline with those curves as
 * holes. BuildFacadeSensors matches each straight floor edge to a face of the parent building. For
 * walls that are not adiabatic, it lets edge2sensors spread sensors evenly along the edge at about
 * FDIST spacing. Each method replaces its result lists on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchsimLib;
using ArchsimLib.Objects;
using ClipperLib;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Umi.Energy.Shoeboxer;

namespace ShoeboxerLib;

public class FloorPlan
{
    public Building parent;

    public Brep Floor;

    public double floorarea;

    public double F2FDistReal;

    public List<Brep> BREP_CORES = new List<Brep>();

    public List<Brep> BREP_PERIM = new List<Brep>();

    /// <summary>
    /// Miter limit passed to Clipper's offset.
    /// </summary>
    public double jit = 10.0;

    /// <summary>
    /// Scale handed to the Clipper converters and multiplied into the offset distance, so
    /// coordinates and distance stay in the same units.
    /// </summary>
    private double SCALE = 1000.0;

    public List<Sensor> Sensors = new List<Sensor>();

    public FloorPlan(Building _parent, Brep _Floor, double _F2FDistReal)
    {
        parent = _parent;
        F2FDistReal = _F2FDistReal;
        Floor = _Floor;
        floorarea = AreaMassProperties.Compute(_Floor).Area;
    }

    /// <summary>
    /// Outer loops go first, then holes. The negative offset moves outlines inward: a 20 by 10
    /// rectangle with PerimeterOffset 4 leaves a 12 by 2 core. An offset of 5 or more leaves no
    /// core curves, so the perimeter covers the whole floor. Each stage logs its own failure, and
    /// later stages continue with whatever lists are left.
    /// </summary>
    public void buildCorePerimeter(double PerimeterOffset)
    {
        List<Curve> list = new List<Curve>();
        List<Curve> list2 = new List<Curve>();
        List<Curve> list3 = new List<Curve>();
        foreach (BrepLoop loop in Floor.Faces[0].Loops)
        {
            Curve curve = loop.To3dCurve();
            if (loop.LoopType == BrepLoopType.Inner)
            {
                list3.Add(curve);
            }
            else
            {
                list2.Add(curve);
            }
        }
        list.AddRange(list2);
        list.AddRange(list3);
        List<List<IntPoint>> list4 = new List<List<IntPoint>>();
        try
        {
            // If this throws, list4 stays empty and no core is produced.
            list4 = Clipper.OffsetPolygons(Converters.CurveList2ClipperList(list, SCALE), (0.0 - SCALE) * PerimeterOffset, JoinType.jtMiter, jit, true);
        }
        catch
        {
            RhinoApp.WriteLine("curve2clipper??");
        }
        List<Curve> list5 = new List<Curve>();
        try
        {
            // Offset curves are placed at the floor's lowest Z.
            list5 = Converters.ClipperList2CurveList(list4, SCALE, Floor.GetBoundingBox(accurate: true).Min.Z);
        }
        catch
        {
            RhinoApp.WriteLine("CORECURVES??");
        }
        try
        {
            List<Curve> list6 = new List<Curve>();
            list6.AddRange(list);
            // Perimeter regions come from the outline and core curves together, so the cores
            // become holes in them. Without cores, the perimeter is the full floor.
            if (list5 != null && list5.Count > 0)
            {
                list6.AddRange(list5);
            }
            BREP_CORES = new List<Brep>();
            BREP_PERIM = new List<Brep>();
            // Tolerance is 2.1 times the model's absolute tolerance, read from the active Rhino
            // document.
            double absoluteTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 2.1;
            BREP_PERIM.AddRange(Brep.CreatePlanarBreps(list6, absoluteTolerance));
            if (list5 != null && list5.Count > 0)
            {
                BREP_CORES.AddRange(Brep.CreatePlanarBreps(list5, absoluteTolerance));
            }
        }
        catch
        {
            RhinoApp.WriteLine("CORE-PERIM-BREPGEN??");
        }
    }

    /// <summary>
    /// Breaks a curve into segments appended to L. Returns false only for a null curve, a polycurve
    /// that explodes to nothing, or a failed NURBS conversion. Non-recursive mode keeps polycurve
    /// parts and polylines whole. Recursive mode flattens nested polycurves and splits polylines
    /// into one line per edge, so a four-point polyline becomes three LineCurves.
    /// </summary>
    protected bool CurveSegments(List<Curve> L, Curve crv, bool recursive)
    {
        if (crv == null)
        {
            return false;
        }
        if (crv is PolyCurve polyCurve)
        {
            if (recursive)
            {
                polyCurve.RemoveNesting();
            }
            Curve[] array = polyCurve.Explode();
            if (array == null)
            {
                return false;
            }
            if (array.Length == 0)
            {
                return false;
            }
            if (recursive)
            {
                Curve[] array2 = array;
                foreach (Curve crv2 in array2)
                {
                    CurveSegments(L, crv2, recursive);
                }
            }
            else
            {
                Curve[] array2 = array;
                foreach (Curve curve in array2)
                {
                    L.Add(((GeometryBase)curve).DuplicateShallow() as Curve);
                }
            }
            return true;
        }
        if (crv is PolylineCurve polylineCurve)
        {
            if (recursive)
            {
                for (int j = 0; j < polylineCurve.PointCount - 1; j++)
                {
                    L.Add(new LineCurve(polylineCurve.Point(j), polylineCurve.Point(j + 1)));
                }
            }
            else
            {
                L.Add(polylineCurve.DuplicateCurve());
            }
            return true;
        }
        if (crv.TryGetPolyline(out var polyline))
        {
            if (recursive)
            {
                for (int k = 0; k < polyline.Count - 1; k++)
                {
                    L.Add(new LineCurve(polyline[k], polyline[k + 1]));
                }
            }
            else
            {
                L.Add(new PolylineCurve(polyline));
            }
            return true;
        }
        if (crv is LineCurve lineCurve)
        {
            L.Add(lineCurve.DuplicateCurve());
            return true;
        }
        if (crv is ArcCurve arcCurve)
        {
            L.Add(arcCurve.DuplicateCurve());
            return true;
        }
        // Any other curve is cut at its C1 discontinuities. Pieces with a parameter span under
        // 1E-10 are skipped. If the loop added nothing, the whole NURBS curve is added instead.
        NurbsCurve nurbsCurve = crv.ToNurbsCurve();
        if (nurbsCurve == null)
        {
            return false;
        }
        double num = ((Curve)nurbsCurve).Domain.Min;
        double max = ((Curve)nurbsCurve).Domain.Max;
        int count = L.Count;
        // num marks where the next piece begins and moves to each discontinuity found.
        while (((Curve)nurbsCurve).GetNextDiscontinuity(Continuity.C1_locus_continuous, num, max, out var t))
        {
            Interval interval = new Interval(num, t);
            if (interval.Length < 1E-10)
            {
                num = t;
                continue;
            }
            Curve curve2 = ((Curve)nurbsCurve).DuplicateCurve();
            curve2 = curve2.Trim(interval);
            if (((CommonObject)curve2).IsValid)
            {
                L.Add(curve2);
            }
            num = t;
        }
        if (L.Count == count)
        {
            L.Add(nurbsCurve);
        }
        return true;
    }

    /// <summary>
    /// Each edge's midpoint is tested against the parent's faces in order, and the first face
    /// within 0.01 of it decides the edge. Only a wall that is not adiabatic yields sensors, so an
    /// edge whose first match is a roof or an adiabatic face gets none.
    /// </summary>
    public void BuildFacadeSensors(double FDIST, bool throwIfNotNetworked = false)
    {
        if (throwIfNotNetworked && !parent.IsNetworked)
        {
            throw new InvalidOperationException("Facade sensors cannot be built for non-networked buildings");
        }
        Curve[] array = Floor.DuplicateEdgeCurves();
        // The duplicated edges are disposed right after splitting. The segments are disposed in
        // the finally block, even if sensor building throws.
        List<Curve> list = array.SelectMany((Curve c) => GeometryExtensions.Segments(c)).ToList();
        Curve[] array2 = array;
        foreach (Curve curve in array2)
        {
            ((CommonObject)curve).Dispose();
        }
        Sensors = new List<Sensor>();
        try
        {
            foreach (Curve item in list)
            {
                // Segments that are not straight are skipped with a message.
                if (!item.TryGetPolyline(out var polyline))
                {
                    RhinoApp.WriteLine("Curved surfaces in model?");
                    continue;
                }
                // Removing points that lie in line makes a straight run one span before its
                // midpoint is taken.
                using (PolylineCurve polylineCurve = new PolylineCurve(PointListHelpers.removeInLineSegments(polyline.ToList())))
                {
                    using (NurbsCurve nurbsCurve = ((Curve)polylineCurve).ToNurbsCurve())
                    {
                        // Reparameterizing by length makes PointAt take a distance, so length *
                        // 0.5 is the midpoint.
                        double length = ((Curve)nurbsCurve).GetLength();
                        ((Curve)nurbsCurve).Domain = new Interval(0.0, length);
                        Point3d point3d = ((Curve)nurbsCurve).PointAt(length * 0.5);
                        for (int j = 0; j < parent.faces.Count; j++)
                        {
                            Point3d point3d2 = parent.faces[j].Face.ClosestPoint(point3d);
                            if (!(Math.Abs((point3d - point3d2).Length) < 0.01))
                            {
                                continue;
                            }
                            if (parent.faces[j].Ftype == FaceType.Wall && parent.faces[j].Bcond != BoundaryCondition.adiabatic)
                            {
                                Sensors.AddRange(edge2sensors(nurbsCurve, Floor, FDIST, parent.faces[j]));
                            }
                            break;
                        }
                    }
                }
            }
        }
        finally
        {
            foreach (Curve item2 in list)
            {
                ((CommonObject)item2).Dispose();
            }
        }
    }

    /// <summary>
    /// Each sensor sits at the middle of its share of the edge. An edge shorter than FDIST gets one
    /// sensor at its midpoint. Otherwise the count is length / FDIST rounded to the nearest whole
    /// number: length 10 and FDIST 3 give (int)(3.33 + 0.5) = 3 sensors spaced 3.33 apart, at 1.67,
    /// 5 and 8.33. The edge's domain is changed in place to its length.
    /// </summary>
    public static List<Sensor> edge2sensors(Curve edge, Brep FlrPlate, double FDIST, Facade Facade)
    {
        List<Sensor> list = new List<Sensor>();
        double length = edge.GetLength();
        edge.Domain = new Interval(0.0, length);
        List<double> list2 = new List<double>();
        if (length < FDIST)
        {
            double num = length * 0.5;
            list2.Add(num);
            Point3d point3d = edge.PointAt(num);
            Vector3d vector3d = edge.TangentAt(num);
            vector3d.Unitize();
            // Tangent crossed with Z gives a horizontal normal. If the point 0.1 along it lies on
            // the floor plate within tolerance, the normal points inward and is reversed.
            Vector3d vector3d2 = Vector3d.CrossProduct(vector3d, Vector3d.ZAxis);
            vector3d2.Unitize();
            Point3d point3d2 = point3d + vector3d2 * 0.1;
            if (FlrPlate.ClosestPoint(point3d2).DistanceTo(point3d2) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
            {
                vector3d2.Reverse();
            }
            list.Add(new Sensor
            {
                node = point3d2,
                normal = vector3d2,
                segmentLength = length
            });
        }
        else
        {
            // segmentLength in each sensor records this even share, length / count.
            int num2 = (int)((double)(length / FDIST) + 0.5);
            double num3 = length / (double)num2;
            list2.Add(num3 * 0.5);
            for (int i = 0; i < num2; i++)
            {
                double num4 = list2[i];
                Point3d point3d3 = edge.PointAt(num4);
                Vector3d vector3d3 = edge.TangentAt(num4);
                vector3d3.Unitize();
                Vector3d vector3d4 = Vector3d.CrossProduct(vector3d3, Vector3d.ZAxis);
                vector3d4.Unitize();
                Point3d point3d4 = point3d3 + vector3d4 * 0.1;
                if (FlrPlate.ClosestPoint(point3d4).DistanceTo(point3d4) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                {
                    vector3d4.Reverse();
                }
                list.Add(new Sensor
                {
                    node = point3d4,
                    normal = vector3d4,
                    segmentLength = num3
                });
                list2.Add(list2[i] + num3);
            }
        }
        return list;
    }
}

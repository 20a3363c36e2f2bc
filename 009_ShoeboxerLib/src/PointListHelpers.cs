using Rhino.Geometry;

namespace ShoeboxerLib;

public static class PointListHelpers
{
    /// <summary>
    /// Drops repeated points and points lying on the straight line between their neighbours, so
    /// a polyline keeps only its corners and ends.
    /// </summary>
    public static IEnumerable<Point3d> removeInLineSegments(List<Point3d> pts)
    {
        var res = new List<Point3d>();
        foreach (var p in pts)
        {
            if (res.Count > 0 && res[res.Count - 1].DistanceTo(p) < 1e-6) continue;
            if (res.Count > 1)
            {
                Vector3d a = res[res.Count - 1] - res[res.Count - 2], b = p - res[res.Count - 1];
                a.Unitize();
                b.Unitize();
                // Same direction: the last point is a middle point of one straight run.
                if (a * b > 1 - 1e-9) res.RemoveAt(res.Count - 1);
            }
            res.Add(p);
        }
        return res;
    }
}

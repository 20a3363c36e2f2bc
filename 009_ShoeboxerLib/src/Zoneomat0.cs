using Rhino.Geometry;

namespace ShoeboxerLib;

public static class Zoneomat0
{
    /// <summary>
    /// A window band on the wall standing on the edge pt1-pt2, of wwr times the wall area
    /// (edge length by f2f). It starts at the sill height, is lowered where it would reach the
    /// ceiling, and keeps 0.01 clear of the wall's edges.
    /// </summary>
    public static Brep genWin(double wwr, Point3d pt1, Point3d pt2, double f2f, double sill)
    {
        const double m = 0.01;
        var along = pt2 - pt1;
        var w = along.Length;
        along.Unitize();
        var h = Math.Min(wwr * w * f2f / (w - 2 * m), f2f - 2 * m);
        var z = Math.Max(m, Math.Min(sill, f2f - m - h));
        var a = pt1 + along * m + Vector3d.ZAxis * z;
        var b = pt2 - along * m + Vector3d.ZAxis * z;
        return Brep.CreateFromCornerPoints(a, b, b + Vector3d.ZAxis * h, a + Vector3d.ZAxis * h, 0.001);
    }
}

using ArchsimLib.Objects;
using Rhino.Geometry;

namespace ShoeboxerLib;

/// <summary>
/// Finds faces that touch: facing opposite ways in one plane, the middle of one lying on the
/// other.
/// </summary>
public static class FindConnections
{
    private const double Tol = 0.01;

    /// <summary>
    /// Joins the touching faces of different zones (the wall between perimeter and core) as
    /// Surface boundaries naming each other.
    /// </summary>
    public static void findConnections(List<Zone> zones)
    {
        for (int a = 0; a < zones.Count; a++)
            for (int b = a + 1; b < zones.Count; b++)
                foreach (var fa in zones[a].faces)
                    foreach (var fb in zones[b].faces)
                        if (Touch((fa.Face, fa.Normal, fa.areaMassProp.Centroid), (fb.Face, fb.Normal, fb.areaMassProp.Centroid)))
                        {
                            Link(fa, fb);
                            Link(fb, fa);
                        }
    }

    private static void Link(Face f, Face other)
    {
        f.SetOrientationAndMaterial_IDF(f.Ftype, null, "Surface", false, false, "0");
        f.OutsideBoundaryConditionObject = other.Id;
    }

    /// <summary>Touching faces between the breps, each pair once: {brep A, face of A, brep B, face of B}.</summary>
    public static void findConnections(List<Brep> breps, out List<int[]> connections) =>
        connections = Connect(breps, breps, true);

    /// <summary>Faces of breps touching faces of others: {brep, face, other, face of other}.</summary>
    public static void findConnections(List<Brep> breps, List<Brep> others, out List<int[]> connections) =>
        connections = Connect(breps, others, false);

    private static List<int[]> Connect(List<Brep> A, List<Brep> B, bool same)
    {
        var fa = A.Select(Faces).ToList();
        var fb = same ? fa : B.Select(Faces).ToList();
        var res = new List<int[]>();
        for (int a = 0; a < A.Count; a++)
            for (int b = same ? a + 1 : 0; b < B.Count; b++)
            {
                if (!Near(A[a].GetBoundingBox(true), B[b].GetBoundingBox(true))) continue;
                for (int i = 0; i < fa[a].Count; i++)
                    for (int j = 0; j < fb[b].Count; j++)
                        if (Touch(fa[a][i], fb[b][j])) res.Add(new[] { a, i, b, j });
            }
        return res;
    }

    private static List<(Brep f, Vector3d n, Point3d c)> Faces(Brep brep) =>
        Enumerable.Range(0, brep.Faces.Count).Select(i =>
        {
            var f = brep.Faces[i].DuplicateFace(false);
            var n = ((Surface)f.Faces[0]).NormalAt(0.5, 0.5);
            n.Unitize();
            return (f, n, AreaMassProperties.Compute(f).Centroid);
        }).ToList();

    private static bool Near(BoundingBox a, BoundingBox b) =>
        a.Min.X <= b.Max.X + Tol && b.Min.X <= a.Max.X + Tol && a.Min.Y <= b.Max.Y + Tol && b.Min.Y <= a.Max.Y + Tol && a.Min.Z <= b.Max.Z + Tol && b.Min.Z <= a.Max.Z + Tol;

    private static bool Touch((Brep f, Vector3d n, Point3d c) a, (Brep f, Vector3d n, Point3d c) b) =>
        a.n * b.n < -0.99 && Math.Abs((b.c - a.c) * a.n) < Tol &&
        (a.f.ClosestPoint(b.c).DistanceTo(b.c) < Tol || b.f.ClosestPoint(a.c).DistanceTo(a.c) < Tol);
}

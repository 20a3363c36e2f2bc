using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace ShoeboxerLib;

public static class Shading
{
    /// <summary>
    /// The scene faces a sensor sees within maxDist, as one mesh. Rays go out over the sky in
    /// front of the facade (allAround: in every direction), hDiv steps across and vDiv steps from
    /// the horizon up; each face hit first by some ray is kept once.
    /// </summary>
    public static Mesh getVisibleSurfsMesh(Point3d pt, Vector3d normal, double maxDist, int hDiv, int vDiv, Mesh scene, bool allAround)
    {
        var res = new Mesh();
        var fwd = new Vector3d(normal.X, normal.Y, 0);
        fwd.Unitize();
        var span = allAround ? 2 * Math.PI : Math.PI;
        var hits = new SortedSet<int>();
        for (int i = 0; i < hDiv; i++)
            for (int j = 0; j < vDiv; j++)
            {
                var alt = (j + 0.5) * Math.PI / 2 / vDiv;
                var dir = fwd;
                dir.Rotate(-span / 2 + (i + 0.5) * span / hDiv, Vector3d.ZAxis);
                dir = dir * Math.Cos(alt) + Vector3d.ZAxis * Math.Sin(alt);
                var t = Intersection.MeshRay(scene, new Ray3d(pt, dir), out int[] faces);
                if (t >= 0 && t <= maxDist && faces.Length > 0) hits.Add(faces[0]);
            }
        foreach (var f in hits)
        {
            var face = scene.Faces[f];
            int V(int k) => res.Vertices.Add((Point3d)scene.Vertices[k]);
            if (face.IsQuad) res.Faces.AddFace(V(face.A), V(face.B), V(face.C), V(face.D));
            else res.Faces.AddFace(V(face.A), V(face.B), V(face.C));
        }
        return res;
    }
}

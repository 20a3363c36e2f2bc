using Rhino.Geometry;

namespace ShoeboxerLib.Extensions;

public static class SceneExtensions
{
    /// <summary>
    /// Meshes every brep with simple planes and joins the meshes into one scene mesh, used for
    /// Radiance and shading; onItemDone is called after each brep.
    /// </summary>
    public static Mesh CreateScene(this IEnumerable<Brep> breps, Action onItemDone = null)
    {
        var scene = new Mesh();
        var mp = new MeshingParameters { SimplePlanes = true };
        foreach (var brep in breps)
        {
            foreach (var m in Mesh.CreateFromBrep(brep, mp)) scene.Append(m);
            onItemDone?.Invoke();
        }
        return scene;
    }
}

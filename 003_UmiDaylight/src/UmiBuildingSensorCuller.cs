/*
 * Decides whether sensor points lie inside one building's solid, offering a cheap bounding-box
 * overlap test to run before the costlier point-in-mesh test. The mesh is built only on the first
 * ShouldCull call, and Dispose frees it only if it was built.
 */
using Rhino;
using Rhino.Geometry;
using UrbanDaylightLib;

namespace Umi.Daylight;

public class UmiBuildingSensorCuller : IDisposable, ISensorCuller
{
    public Guid SourceId { get; }
    private readonly BoundingBox boundingBox;
    private readonly Lazy<Mesh> mesh;

    public UmiBuildingSensorCuller(Brep geometry, Guid buildingId)
    {
        SourceId = buildingId;
        boundingBox = geometry.GetBoundingBox(true);
        // Meshing is deferred, so a culler whose box never overlaps a sensor region never pays for
        // meshing.
        mesh = new Lazy<Mesh>(() => CreateMesh(geometry));
    }

    public void Dispose()
    {
        if (mesh.IsValueCreated) { mesh.Value.Dispose(); }
    }

    public bool HasIntersectingBoundingBox(BoundingBox box) =>
        BoundingBox.Intersection(boundingBox, box).IsValid;

    /// <summary>
    /// Strict test: a point lying on the building surface within tolerance is not culled.
    /// </summary>
    public bool ShouldCull(Point3d point) => mesh.Value.IsPointInside(point, RhinoMath.DefaultTolerance, true);

    private Mesh CreateMesh(Brep brep)
    {
        var mesh = new Mesh();
        using (var meshingParameters = new MeshingParameters())
        {
            meshingParameters.SimplePlanes = true;
            meshingParameters.MaximumEdgeLength = 0;
            meshingParameters.MinimumEdgeLength = 0;
            var temporaryMeshes = Mesh.CreateFromBrep(brep, meshingParameters);
            foreach (var temporaryMesh in temporaryMeshes)
            {
                mesh.Append(temporaryMesh);
                temporaryMesh.Dispose();
            }
        }

        mesh.Normals.ComputeNormals();
        mesh.Compact();
        return mesh;
    }
}

using Rhino.Geometry;

using Umi.RhinoServices.Buildings;

namespace Umi.Mobility;

/// <summary>
///   Caches the centroid geometry of each building. Used for giving directional information
///   for heuristic algorithms.
/// </summary>
sealed class CentroidCache
{
  public Point3d? Get(IUmiBuilding building)
  {
    // Cache miss
    if (!cache.TryGetValue(building.Id, out Point3d node))
    {
      // Only valid centroids are cached, so a building with bad geometry is recomputed on every
      // lookup.
      Point3d? centroid = GetCentroid(building);
      if (centroid == null)
      {
        // The building has invalid geometry or a technical error has occured.
        return null;
      }
      // Add throws on a duplicate id, but this branch runs only after the lookup missed.
      cache.Add(building.Id, centroid.Value);
      return centroid;
    }

    return node;
  }

  /// <summary>
  /// Computes the centroids for each building and saves it in the cache.
  /// This reduces the overhead of computing centroids when needed later.
  /// </summary>
  public void Warmup(IEnumerable<IUmiBuilding> buildings) =>
    cache = buildings
      .Select(b => new { b.Id, Centroid = GetCentroid(b) })
      .Where(x => x.Centroid != null)
      .ToDictionary(x => x.Id, x => x.Centroid!.Value);

  private Point3d? GetCentroid(IUmiBuilding building)
  {
    var brep = GeometryUtil.GetBrepGeometry(building.Geometry);
    if (brep == null)
    {
      // Building has invalid geometry
      return null;
    }

    // A Brep that is a single surface has no volume, so its area centroid is used instead.
    return brep.IsSurface
      ? AreaMassProperties.Compute(brep).Centroid
      : VolumeMassProperties.Compute(brep).Centroid;
  }

  /// <summary>
  /// Invalidate the entry at the given id, removing it from the cache.
  /// </summary>
  public void Invalidate(Guid id) => cache.Remove(id);

  private Dictionary<Guid, Point3d> cache = new();
}

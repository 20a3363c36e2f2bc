/*
 * Holds a building's start point and, for each amenity, one destination slot per destination
 * weight, then turns trip distances into weighted scores. SetAmenities must run before
 * GetCategoryScores, which throws otherwise, and every slot starts as Nowhere at infinite
 * distance. A category score weights each clamped distance score, divides by the sum of the
 * weights and scales by the amenity's global weight. GetOverallScore divides the sum of those
 * scores by the sum of the global weights.
 */
using Rhino.Geometry;
using Umi.Mobility.Amenities;
using Umi.RhinoServices.Buildings;

namespace Umi.Mobility;

class DepartureBuilding
{
  public DepartureBuilding(IUmiBuilding building, Point3d startPoint)
  {
    this.Id = building.Id;
    this.Name = building.Name;
    this.StartPoint = startPoint;
  }

  public double BlockLengthPenalty { get; set; }

  public IReadOnlyDictionary<Amenity, Destination[]>? Destinations
  {
    get; private set;
  }

  public Guid Id { get; private set; }

  public double IntersectionDensityPenalty { get; set; }

  public string Name { get; private set; }

  public Point3d StartPoint { get; private set; }

  public void SetAmenities(IEnumerable<Amenity> amenities) =>
    this.Destinations = amenities.ToDictionary(a => a, a =>
      a.DestinationWeights.Select(_ => Destination.Nowhere).ToArray());

  public Dictionary<Amenity, double> GetCategoryScores(Func<double, double> scoreFunction)
  {
    if (this.Destinations == null)
      throw new InvalidOperationException("Scores cannot be calculated for a departure building with no amenities set.");

    Func<double, double> clampedScore = distance =>
    {
      // An unreached slot scores 0 here, so the score function is never given infinity.
      if (double.IsPositiveInfinity(distance))
        return 0; // Avoid NaN

      var result = scoreFunction(distance);
      if (result < 0)
        return 0;
      else if (result > 1)
        return 1;
      else
        return result;
    };

    return Destinations.ToDictionary(kvp => kvp.Key, kvp =>
    {
      var amenity = kvp.Key;
      var destWeights = amenity.DestinationWeights;

      var destinations = kvp.Value.Select(dest => dest.Distance);

      // Example: weights 2 and 1, clamped scores 1 and 0, global weight 3 give (2 + 0) / 3 * 3 =
      // 2.
      return (destWeights)
              .Zip(destinations, (weight, dist) => weight * clampedScore(dist))
              .Sum() / destWeights.Sum() * amenity.GlobalWeight;
    });
  }

  public static double GetOverallScore(Dictionary<Amenity, double> categoryScores) =>
    categoryScores.Values.Sum() / categoryScores.Keys.Sum(a => a.GlobalWeight);
}

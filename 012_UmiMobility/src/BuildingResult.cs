using Umi.RhinoServices;

namespace Umi.Mobility;

/// <summary>
/// A lightweight class for surfacing an aggregate mobility score to buildings.
/// </summary>
class BuildingResult
{
  /// <summary>
  /// Null when no bikeability score has been set for this building.
  /// </summary>
  public int? Bikeability { get; set; }

  public int? Walkability { get; set; }
  /// <summary>
  /// Keyed by amenity; each value already carries that amenity's global weight.
  /// </summary>
  public IDictionary<Amenities.Amenity, double> BikeabilityCategoryScores { get; set; }
  public IDictionary<Amenities.Amenity, double> WalkabilityCategoryScores { get; set; }

  public DepartureBuilding Building { get; set; }
}

/*
 * Trip result to one amenity, holding its distance (infinite for Nowhere) and the sink reached, if
 * any.
 */
namespace Umi.Mobility;

class Destination
{
  public static Destination Nowhere => new Destination
  {
    Distance = double.PositiveInfinity,
  };

  private double distance = 0;

  /// <summary>
  /// The distance to the nearest amenity
  /// </summary>
  public double Distance
  {
    get => this.distance;
    set
    {
      // NaN is rejected, but infinity is allowed.
      if (double.IsNaN(value))
        throw new ArgumentException("A trip distance cannot be NaN");

      this.distance = value;
    }
  }

  public TripSink? Sink { get; set; }
}

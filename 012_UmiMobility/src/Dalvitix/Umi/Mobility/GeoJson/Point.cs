/*
 * GeoJSON Point geometry with a fixed type tag and an x, y coordinate pair.
 */
namespace Dalvitix.Umi.Mobility.GeoJson;

class Point
{
  public Point()
  {
  }

  public Point(double x, double y)
  {
    coordinates = new[] { x, y };
  }

  public string type => "Point";
  public double[] coordinates { get; set; }
}

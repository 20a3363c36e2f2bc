/*
 * Draws mobility results in Rhino's foreground. Ignored nodes appear as larger IndianRed dots, and
 * network nodes and park destinations as small dots in one colour. Each selected building gets
 * arrows from its start point to every destination sink it reached. A single shared Instance is
 * exposed, and the setters replace whole point arrays. ClearAll empties the network nodes and park
 * destinations but keeps the ignored nodes.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Umi.Mobility;

class MobilityDisplayConduit : DisplayConduit
{
  private Point3d[] ignoredNodes = new Point3d[0];
  private Point3d[] lastNetworkNodes = new Point3d[0];

  private Point3d[] lastParkDestinations = new Point3d[0];

  public static MobilityDisplayConduit Instance { get; } = new MobilityDisplayConduit();

  private static readonly Color UmiColor = Color.FromArgb(0, 169, 157);

  public MobilityDisplayConduit()
  {
  }

  public void ClearAll()
  {
    this.lastNetworkNodes = Array.Empty<Point3d>();
    this.lastParkDestinations = Array.Empty<Point3d>();
  }

  public void SetIgnoredNodes(IEnumerable<Point3d> points) =>
    this.ignoredNodes = points.ToArray();

  public void SetLastNetworkNodes(IEnumerable<Point3d> points) =>
    this.lastNetworkNodes = points.ToArray();

  public void SetLastParkDestinations(IEnumerable<Point3d> points) =>
    this.lastParkDestinations = points.ToArray();

  protected override void DrawForeground(DrawEventArgs e)
  {
    base.DrawForeground(e);

    foreach (var n in ignoredNodes)
    {
      e.Display.DrawPoint(n, PointStyle.VariableDot, 6, Color.IndianRed);
    }

    foreach (var n in this.lastNetworkNodes)
    {
      e.Display.DrawPoint(n, PointStyle.RoundActivePoint, 2, UmiColor);
    }

    foreach (var n in this.lastParkDestinations)
    {
      e.Display.DrawPoint(n, PointStyle.RoundActivePoint, 2, UmiColor);
    }

    // Selected objects are matched by id against the plug-in's results, so objects without a
    // result, building or amenities draw no arrows.
    foreach (var sel in e.RhinoDoc.Objects.GetSelectedObjects(false, false))
    {
      if (MobilityPlugIn.Instance.Results.TryGetValue(sel.Id, out var result) &&
          result.Building != null && result.Building.Destinations != null)
      {
        var source = result.Building.StartPoint;
        foreach (var locs in result.Building.Destinations.Values
          .SelectMany(dest => dest.Select(d => d.Sink))
          .Where(loc => loc != null))
        {
          if (locs == null)
            continue;

          // Draws one straight arrow per reached sink, from the start point to the sink's
          // location.
          var curve = new Line(source, locs.Location);
          e.Display.DrawLineArrow(curve, UmiColor, 2, 1);
        }
      }
    }
  }
}

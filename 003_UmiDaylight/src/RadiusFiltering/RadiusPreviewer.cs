using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.UmiEvents;

namespace Umi.Daylight.RadiusFiltering;

/// <summary>
/// While a project is open, shows around each selected building the ground outline of the region
/// the radius filter takes into its scene.
/// </summary>
public class RadiusPreviewer : DisplayConduit
{
    public static RadiusPreviewer Instance { get; } = new RadiusPreviewer();

    public void AttachToEventSource(UmiEventSource eventSource)
    {
        eventSource.ProjectOpened += (s, e) => Enabled = true;
        eventSource.ProjectClosed += (s, e) => Enabled = false;
    }

    protected override void DrawForeground(DrawEventArgs e)
    {
        foreach (var building in UmiContext.Current?.Buildings.Selected(e.RhinoDoc) ?? [])
        {
            var box = RadiusFilter.Instance.Grow(building.Geometry);
            var z = building.Geometry.GetBoundingBox(true).Min.Z;
            e.Display.DrawCurve(new PolylineCurve(new[]
            {
                new Point3d(box.Min.X, box.Min.Y, z), new Point3d(box.Max.X, box.Min.Y, z), new Point3d(box.Max.X, box.Max.Y, z),
                new Point3d(box.Min.X, box.Max.Y, z), new Point3d(box.Min.X, box.Min.Y, z)
            }), Color.DarkOrange, 2);
        }
    }
}

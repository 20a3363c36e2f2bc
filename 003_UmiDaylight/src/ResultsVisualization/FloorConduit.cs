using System.Runtime.CompilerServices;
using Rhino.Display;
using Rhino.Geometry;
using UrbanDaylightLib;

namespace Umi.Daylight.ResultsVisualization;

/// <summary>Draws each storey of the shown buildings as a solid in the colour of its value.</summary>
public class FloorConduit(Func<Metric> metric, Func<ResultSet> results, Func<HashSet<string>> buildingIds) : DisplayConduit
{
    // Each floor's solid is built once, not on every redraw; it goes with its result set.
    private readonly ConditionalWeakTable<FloorResult, Brep> solids = new ConditionalWeakTable<FloorResult, Brep>();

    protected override void PostDrawObjects(DrawEventArgs e)
    {
        var ids = buildingIds();
        foreach (var floor in results().Buildings.Where(b => ids.Contains(b.ID)).SelectMany(b => b.FloorResults))
        {
            using var material = new DisplayMaterial { Diffuse = ResultsVisualizationManager.MetricColor(metric() == Metric.cDA ? floor.CDA : floor.SDA) };
            e.Display.DrawBrepShaded(solids.GetValue(floor, f => f.VolumeSolid()), material);
        }
    }
}

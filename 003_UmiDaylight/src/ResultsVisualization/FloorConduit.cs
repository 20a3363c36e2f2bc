using Rhino.Display;

namespace Umi.Daylight.ResultsVisualization;

/// <summary>Draws each storey of the shown buildings as a solid in the colour of its value.</summary>
public class FloorConduit(Func<Metric> metric, Func<ResultSet> results, Func<HashSet<string>> buildingIds) : DisplayConduit
{
    protected override void PostDrawObjects(DrawEventArgs e)
    {
        var ids = buildingIds();
        foreach (var floor in results().Buildings.Where(b => ids.Contains(b.ID)).SelectMany(b => b.FloorResults))
        {
            using var material = new DisplayMaterial { Diffuse = ResultsVisualizationManager.MetricColor(metric() == Metric.cDA ? floor.CDA : floor.SDA) };
            e.Display.DrawBrepShaded(floor.VolumeSolid(), material);
        }
    }
}

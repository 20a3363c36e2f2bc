/*
 * Draws each sensor point of each floor of the buildings whose ids buildingIds returns, coloured
 * by the chosen metric; the three delegates are read again on every redraw.
 */
using Rhino.Display;

namespace Umi.Daylight.ResultsVisualization;

/// <summary>Draws the floor sensors of the shown buildings in the colour of their values.</summary>
public class SensorConduit(Func<Metric> metric, Func<ResultSet> results, Func<HashSet<string>> buildingIds) : DisplayConduit
{
    protected override void PostDrawObjects(DrawEventArgs e)
    {
        var ids = buildingIds();
        foreach (var floor in results().Buildings.Where(b => ids.Contains(b.ID)).SelectMany(b => b.FloorResults))
        {
            var values = metric() == Metric.cDA ? floor.CentroidCDA : floor.CentroidSDA;
            // Sensor i takes value i of the metric's centroid array and is drawn as a 4-pixel
            // round point.
            for (int i = 0; i < floor.Mesh.Sensors.Count; i++)
                e.Display.DrawPoint(floor.Mesh.Sensors[i], PointStyle.RoundActivePoint, 4, ResultsVisualizationManager.MetricColor(values[i]));
        }
    }
}

using System.Drawing;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using UrbanDaylightLib;

namespace Umi.Daylight.ResultsVisualization;

/// <summary>
/// Holds the metric and mode the results are shown in, falsecolors the buildings by it, and turns
/// on the conduit of the mode while the Daylighting tab is selected.
/// </summary>
public class ResultsVisualizationManager
{
    private readonly BuildingRenderElisionConduit elision;
    private readonly FloorConduit floors;
    private readonly SensorConduit sensors;
    private readonly Func<ResultSet> results;
    private Metric metric;
    private ResultsVisualizationMode mode;
    private bool conduitsEnabled;

    public ResultsVisualizationManager(BuildingRenderElisionConduit elision, FloorConduit floors, SensorConduit sensors, Func<ResultSet> results)
    {
        this.elision = elision;
        this.floors = floors;
        this.sensors = sensors;
        this.results = results;
        ResultSet.CurrentResultsUpdated += (s, e) => Redraw();
    }

    public event EventHandler<VisualizationConfigurationChangedEventArgs> ConfigurationChanged;

    public Metric CurrentMetric
    {
        get => metric;
        set
        {
            metric = value;
            Refalsecolor();
            OnConfigurationChanged();
        }
    }

    public ResultsVisualizationMode CurrentMode
    {
        get => mode;
        set
        {
            mode = value;
            OnConfigurationChanged();
        }
    }

    public bool AreDisplayConduitsEnabled
    {
        set
        {
            conduitsEnabled = value;
            UpdateConduits();
        }
    }

    /// <summary>0 (none) to 1 (all) from blue through yellow to red.</summary>
    internal static Color MetricColor(double value) =>
        UD_Color.GetTriColour(value, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED);

    /// <summary>The colour of the building's value of the current metric; null without results.</summary>
    public Color? GetBuildingFalsecolor(IUmiBuilding building)
    {
        var values = metric == Metric.cDA ? results().BuildingAverageCdas : results().BuildingSdas;
        return values.TryGetValue(building.Id, out var value) ? MetricColor(value) : null;
    }

    /// <summary>Colours the visible buildings again while the tab is selected.</summary>
    public void Refalsecolor()
    {
        if (conduitsEnabled)
            UmiContext.Current?.FalsecolorBuildings(UmiContext.Current.Buildings.Visible, GetBuildingFalsecolor);
    }

    public void OnProjectOpened(UmiContext context) => Refalsecolor();

    public void OnProjectClosed() => Redraw();

    private void OnConfigurationChanged()
    {
        UpdateConduits();
        ConfigurationChanged?.Invoke(this, new VisualizationConfigurationChangedEventArgs(metric, mode));
    }

    private void UpdateConduits()
    {
        elision.Enabled = conduitsEnabled && mode != ResultsVisualizationMode.Building;
        floors.Enabled = conduitsEnabled && mode == ResultsVisualizationMode.Floors;
        sensors.Enabled = conduitsEnabled && mode == ResultsVisualizationMode.Sensors;
        Redraw();
    }

    private static void Redraw() => Rhino.RhinoDoc.ActiveDoc?.Views.ActiveView?.Redraw();
}

namespace Umi.Daylight.ResultsVisualization;

/// <summary>Continuous daylight autonomy or spatial daylight autonomy.</summary>
public enum Metric { cDA, sDA }

/// <summary>What the results colour: whole buildings, storeys or floor sensors.</summary>
public enum ResultsVisualizationMode { Building, Floors, Sensors }

public class VisualizationConfigurationChangedEventArgs(Metric metric, ResultsVisualizationMode mode) : EventArgs
{
    public Metric Metric { get; } = metric;
    public ResultsVisualizationMode Mode { get; } = mode;
}

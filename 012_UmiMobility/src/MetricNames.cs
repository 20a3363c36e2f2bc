namespace Umi.Mobility;

/// <summary>
/// Names of common mobility and connectivity metrics
/// </summary>
public static class MetricNames
{
    /// <summary>
    /// These keys identify the metrics in results and must stay stable for stored data.
    /// </summary>
    public const string Bikeability = "SDL/Bikeability";
    public const string Walkability = "SDL/Walkability";
}

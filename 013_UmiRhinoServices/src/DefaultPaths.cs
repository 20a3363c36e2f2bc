namespace Umi.RhinoServices;

/// <summary>
/// Provides access to paths to default template libraries and other data.
/// </summary>
public static class DefaultPaths
{
    /// <summary>
    /// Returns the path to the EnergyPlus weather file (EPW) that was installed with UMI.
    /// </summary>
    public static string Epw { get; internal set; }

    /// <summary>
    /// Returns the path to the UMI default template library.
    /// </summary>
    public static string TemplateLibrary { get; internal set; }
}

using Umi.RhinoServices.Context;
using UrbanDaylightLib;

namespace Umi.Daylight;

/// <summary>
/// Turns the open UMI project into UrbanDaylight inputs.
/// </summary>
public static class UmiTranslation
{
    /// <summary>
    /// The run goes to projectDirectory\project name, with the project's weather file and UMI's
    /// impulse data and material library.
    /// </summary>
    public static SolverSettings CreateSolverSettings(string projectDirectory) => new SolverSettings
    {
        PROJDIR = projectDirectory,
        PROJNAME = UmiContext.Current.ProjectName,
        EPWPATH = UmiContext.Current.WeatherFilePath,
        ImpulseDir = Constants.ImpulseDir,
        MaterialLibPath = Constants.MaterialLibPath
    };
}

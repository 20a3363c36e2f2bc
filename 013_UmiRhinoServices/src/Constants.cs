/*
 * Holds shared string constants: a database file name, JSON file names, storage keys, metric names
 * and a workspace directory prefix. Changing one changes the identifier that every reader of it
 * sees.
 */
namespace Umi.RhinoServices
{
    internal static class Constants
    {
        public const string DefaultDatabaseFilename = "umi.sqlite3";

        public const string AuxiliaryFilesKey = "sdl-common";

        public const string CommonResultsKey = "sdl-commonresults";

        public const string ComprehensiveJsonFileName = "project.json";

        public const string FloorAreaMetricName = "SDL/Gross Floor Area";

        public const string FloorCountMetricName = "SDL/Floor Count";

        public const string MobilityModuleKey = "sdl-mobility";

        public const string ProjectSettingsFileName = "project-settings.json";

        public const string WorkspaceDirectoryNamePrefix = "umi.";
    }
}

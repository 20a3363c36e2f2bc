/*
 * Names of the two daylight metrics, the settings key, the results file name, and fixed local
 * paths for impulse data, the material library and temporary files.
 */
namespace Umi.Daylight
{
	public static class Constants
	{
		public const string CdaMetricName = "SDL/cDA";

		public const string SdaMetricName = "SDL/sDA";

		public static string ImpulseDir => @"C:\umi\Daylight\Impulse";

		public const string SettingsKey = "urban-daylight";

		public static string MaterialLibPath => @"C:\umi\Daylight\material_lib.rad";

		public const string ResultsAuxFilename = "ud-results.xml";

		public const string TempFileDir = @"C:\umi\temp\daylight";
	}
}

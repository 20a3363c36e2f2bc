namespace Umi.Core
{
    /// <summary>
    /// Renames a series stored under an old module's name space.
    /// </summary>
    public class NamespacedSeriesMigrationData
    {
        public NamespacedSeriesMigrationData(string originatingModule, string originalSeriesName, string newSeriesName) {
            OriginatingModule = originatingModule;
            OriginalSeriesName = originalSeriesName;
            NewSeriesName = newSeriesName;
        }

        public string OriginatingModule { get; }
        public string OriginalSeriesName { get; }
        public string NewSeriesName { get; }
    }
}

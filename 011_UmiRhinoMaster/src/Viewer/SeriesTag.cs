/*
 * An immutable record, set once in the constructor, of the building, resolution, series name and
 * units behind one chart line, kept so an export can say what each line shows.
 */
using System;

namespace Umi.RhinoMaster.Viewer
{
    /// <summary>
    /// What a chart line shows, for the CSV export.
    /// </summary>
    public class SeriesTag
    {
        public SeriesTag(Guid buildingId, string buildingName, MetricResolution resolution, string seriesName, string units)
        {
            BuildingId = buildingId;
            BuildingName = buildingName;
            Resolution = resolution;
            SeriesName = seriesName;
            Units = units;
        }

        /// <summary>
        /// Stored exactly as given; nothing here checks the id or name against the project's
        /// buildings.
        /// </summary>
        public Guid BuildingId { get; }
        public string BuildingName { get; }
        public MetricResolution Resolution { get; }
        public string SeriesName { get; }
        public string Units { get; }
    }
}

/*
 * Builds DataExporter instances whose delegate writes chart data as comma-separated lines to the
 * file path it is given. The captured collections are enumerated only when the export runs, not
 * when the exporter is made. Three shapes are handled: one metric per building, several named
 * metrics per object id, and line series of per-step values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace Umi.RhinoMaster.Viewer
{
	public static class DataExporterFactory
	{
		public static DataExporter CreateScatterDataExporter(string metricName, IEnumerable<(string buildingID, double? value)> values) =>
			new DataExporter(filename =>
			{
				using (var file = new StreamWriter(filename))
				{
					file.WriteLine("Building," + metricName);

					foreach (var (buildingID, value) in values)
					{
						file.WriteLine($"{buildingID}, {value}");
					}
				}
			});

		public static DataExporter CreateScatterDataExporter(
			IDictionary<Guid, string> objectNames,
			IDictionary<Guid, Dictionary<string, double>> data) =>
			new DataExporter(filename =>
			{
				// Header columns come from the first entry's keys, while each row writes its own
				// dictionary's values in that dictionary's order; the columns line up only when
				// every entry has the same keys in the same order.
				System.Collections.Generic.Dictionary<string, double>.KeyCollection allVars = data.First().Value.Keys;
				using (var file = new StreamWriter(filename))
				{
					file.WriteLine("Building," + string.Join(",", allVars));

					foreach (var kvp in data)
					{
						var rId = kvp.Key;
						// Objects with no name fall back to their Guid string.
						if (!objectNames.TryGetValue(rId, out var id))
						{
							id = rId.ToString();
						}

						var effects = string.Join(",", data[rId].Values);

						file.WriteLine(id + "," + effects);
					}
				}
			});

		public static DataExporter CreateLineDataExporter(IList<Series> series) =>
			new DataExporter(filename =>
			{
				using (var file = new StreamWriter(filename))
				{
					// The header numbers step columns 1 to N from the longest series; for example,
					// series of 12 and 8760 points give 8760 columns, and shorter rows end early.
					var maxPoints = series
						.Select(s => s.Points.Count)
						.Max();

					var headerLine = $"Building Id,Building Name,Metric,Units,Resolution,{string.Join(",", Enumerable.Range(1, maxPoints))}";
					file.WriteLine(headerLine);

					foreach (var s in series)
					{
						// Series without a SeriesTag are left out of the file.
						if (s.Tag is SeriesTag st)
						{
							var pointsLine = string.Join(",", s.Points.Select(p => p.YValues[0]));
							var line = $"{st.BuildingId},{st.BuildingName},{st.SeriesName},{st.Units},{st.Resolution},{pointsLine}";
							file.WriteLine(line);
						}
					}
				}
			});
	}
}

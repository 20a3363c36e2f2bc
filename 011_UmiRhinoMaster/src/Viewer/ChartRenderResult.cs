/*
 * An immutable outcome of one chart generation, built only through its four factory methods.
 * AdaptiveChart copies it onto its exporter, visibility and message properties.
 */
namespace Umi.RhinoMaster.Viewer
{
	internal class ChartRenderResult
	{
		private ChartRenderResult(bool render, DataExporter exporter, string errorMessage)
		{
			this.Exporter = exporter;
			this.RenderChart = render;
			this.RenderMessageInsteadOfChart = errorMessage;
		}

		public DataExporter Exporter { get; }
		public bool RenderChart { get; }
		public string RenderMessageInsteadOfChart { get; }

		public static ChartRenderResult Success(DataExporter exporter) =>
			new ChartRenderResult(render: true, exporter: exporter, errorMessage: null);

		/// <summary>
		/// Holds the same field values as Error: no chart, the exporter kept so the data can still
		/// be exported, and a message shown in the chart's place.
		/// </summary>
		public static ChartRenderResult DatasetNotRenderable(DataExporter exporter, string message) =>
			new ChartRenderResult(render: false, exporter: exporter, errorMessage: message);

		public static ChartRenderResult NoData() =>
			new ChartRenderResult(render: false, exporter: null, errorMessage: null);

		public static ChartRenderResult Error(DataExporter exporter, string message) =>
			new ChartRenderResult(render: false, exporter: exporter, errorMessage: message);
	}
}

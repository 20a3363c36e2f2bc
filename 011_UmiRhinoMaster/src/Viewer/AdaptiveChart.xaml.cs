/*
 * A WPF user control that redraws a chart whenever one of its bindable inputs changes. It reports
 * the result through its own dependency properties: whether a chart is shown, the exporter for the
 * current data, and any message to show instead. Each input's change callback calls Regenerate,
 * which clears the chart, picks a generator on the Generate helper from series mode, metric
 * selections and the multiselect flag, and writes the outcome back through UpdateWithRenderResult.
 * Mouse handlers read the DataPointTag on each point to build tooltips and to zoom the active
 * Rhino document to the matching object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster.Viewer
{
	public partial class AdaptiveChart : UserControl
	{
		/// <summary>
		/// Binds two-way by default, so a bound source receives the exporter that Regenerate
		/// assigns after each redraw.
		/// </summary>
		public static readonly DependencyProperty DataExporterProperty =
			DependencyProperty.Register(
				"DataExporter",
				typeof(DataExporter),
				typeof(AdaptiveChart),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		/// <summary>
		/// This and the five input properties below call Regenerate each time their value changes,
		/// so setting several in a row redraws once per change.
		/// </summary>
		public static readonly DependencyProperty DisplayedObjectsProperty =
			DependencyProperty.Register(
				"DisplayedObjects",
				typeof(IEnumerable<ObjectResults>),
				typeof(AdaptiveChart),
				new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					((AdaptiveChart)s).Regenerate();
				}));
		public static readonly DependencyProperty InSeriesModeProperty =
			DependencyProperty.Register(
				"InSeriesMode",
				typeof(bool),
				typeof(AdaptiveChart),
				new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					((AdaptiveChart)s).Regenerate();
				}));
		public static readonly DependencyProperty NonSeriesXMetricProperty =
			DependencyProperty.Register(
				"NonSeriesXMetric",
				typeof(MetricSettingsNonSeries),
				typeof(AdaptiveChart),
				new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					((AdaptiveChart)s).Regenerate();
				}));
		public static readonly DependencyProperty NonSeriesYMetricsProperty =
			DependencyProperty.Register(
				"NonSeriesYMetrics",
				typeof(IEnumerable<MetricSettingsNonSeries>),
				typeof(AdaptiveChart),
				new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					((AdaptiveChart)s).Regenerate();
				}));
		public static readonly DependencyProperty SeriesMetricsProperty =
			DependencyProperty.Register(
				"SeriesMetrics",
				typeof(IEnumerable<MetricSettingsSeries>),
				typeof(AdaptiveChart),
				new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					((AdaptiveChart)s).Regenerate();
				}));
		/// <summary>
		/// Defaults to true, so in series mode with two or more metrics the lines are summed unless
		/// this is switched off.
		/// </summary>
		public static readonly DependencyProperty SumOnMultiselectProperty =
			DependencyProperty.Register(
				"SumOnMultiselect",
				typeof(bool),
				typeof(AdaptiveChart),
				new PropertyMetadata(true, delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					((AdaptiveChart)s).Regenerate();
				}));
		/// <summary>
		/// Has no change callback: this and ChartReplacementMessage are outputs written by
		/// Regenerate for the XAML to bind to.
		/// </summary>
		public static readonly DependencyProperty IsChartShowingProperty =
			DependencyProperty.Register(
				"IsChartShowing",
				typeof(bool),
				typeof(AdaptiveChart));
		public static readonly DependencyProperty ChartReplacementMessageProperty =
			DependencyProperty.Register(
				"ChartReplacementMessage",
				typeof(string),
				typeof(AdaptiveChart));

		public AdaptiveChart()
		{
			InitializeComponent();

			// Tooltip text is built by the DataPointTag stored on the hit point; when the cursor
			// is not over a data point the text is left unset.
			c.GetToolTipText += delegate(object s, System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs e)
			{
				var hr = c.HitTest(e.X, e.Y, ChartElementType.DataPoint);

				if (hr.ChartElementType == ChartElementType.DataPoint)
				{
					var point = (DataPoint)hr.Object;

					if (point == null)
					{
						return;
					}

					var cl = (DataPointTag)(point.Tag);
					// Only the first Y value of a point is passed on.
					e.Text = cl.CreateToolTip(point.XValue, point.YValues[0]);
				}
			};

			c.MouseClick += delegate(object s, System.Windows.Forms.MouseEventArgs e)
			{
				var hr = c.HitTest(e.X, e.Y, ChartElementType.DataPoint);

				if (hr.ChartElementType == ChartElementType.DataPoint)
				{
					var point = (DataPoint)hr.Object;
					if (point == null)
					{
						return;
					}
					var tag = (DataPointTag)(point.Tag);
					var id = tag.CorrespondingObjectId;
					// Clicking a point jumps the Rhino view to the object the point was built
					// from.
					Rhino.RhinoDoc.ActiveDoc.ZoomToObject(id, 0.05);
				}
			};
		}
		public ICommand ExportCurrentDataCommand { get; private set; } 
		public DataExporter DataExporter
		{
			get { return (DataExporter)GetValue(DataExporterProperty); }
			set { SetValue(DataExporterProperty, value); }
		}
		public IEnumerable<ObjectResults> DisplayedObjects
		{
			get { return (IEnumerable<ObjectResults>)GetValue(DisplayedObjectsProperty); }
			set { SetValue(DisplayedObjectsProperty, value); }
		}
		public bool InSeriesMode
		{
			get { return (bool)GetValue(InSeriesModeProperty); }
			set { SetValue(InSeriesModeProperty, value); }
		}
		public MetricSettingsNonSeries NonSeriesXMetric
		{
			get { return (MetricSettingsNonSeries)GetValue(NonSeriesXMetricProperty); }
			set { SetValue(NonSeriesXMetricProperty, value); }
		}
		public IEnumerable<MetricSettingsNonSeries> NonSeriesYMetrics
		{
			get { return (IEnumerable<MetricSettingsNonSeries>)GetValue(NonSeriesYMetricsProperty); }
			set { SetValue(NonSeriesYMetricsProperty, value); }
		}
		public IEnumerable<MetricSettingsSeries> SeriesMetrics
		{
			get { return (IEnumerable<MetricSettingsSeries>)GetValue(SeriesMetricsProperty); }
			set { SetValue(SeriesMetricsProperty, value); }
		}
		public bool SumOnMultiselect
		{
			get { return (bool)GetValue(SumOnMultiselectProperty); }
			set { SetValue(SumOnMultiselectProperty, value); }
		}
		public bool IsChartShowing
		{
			get { return (bool)GetValue(IsChartShowingProperty); }
			set { SetValue(IsChartShowingProperty, value); }
		}
		public string ChartReplacementMessage
		{
			get { return (string)GetValue(ChartReplacementMessageProperty); }
			set { SetValue(ChartReplacementMessageProperty, value); }
		}

		/// <summary>
		/// Restores a blank state before every redraw: it removes all series, clears both axis
		/// titles, sets both axes to the range 0 to 1 and re-enables X labels, so settings from the
		/// previous chart type do not carry over.
		/// </summary>
		private static void Reset(Chart c)
		{
			c.Series.Clear();
			c.ChartAreas[0].AxisX.Title = string.Empty;
			c.ChartAreas[0].AxisY.Title = string.Empty;
			c.ChartAreas[0].AxisX.Minimum = 0;
			c.ChartAreas[0].AxisX.Maximum = 1;
			c.ChartAreas[0].AxisY.Minimum = 0;
			c.ChartAreas[0].AxisY.Maximum = 1;
			c.ChartAreas[0].AxisX.LabelStyle.Enabled = true;
		}

		/// <summary>
		/// Chooses NoData or one of four generators. For example, in series mode with
		/// SumOnMultiselect true, two series metrics go to LinesSummed, while one metric makes
		/// Skip(1).Any() false and LinesSeparate is used. Outside series mode, one Y metric with no
		/// X metric gives ScatterSorted, several Y metrics with no X metric give NoData, and any X
		/// metric gives ScatterMatched.
		/// </summary>
		private void Regenerate()
		{
			try
			{
				Reset(c);

				if (DisplayedObjects == null)
				{
					UpdateWithRenderResult(ChartRenderResult.NoData());
				}
				else if (InSeriesMode)
				{
					if (SeriesMetrics == null || !SeriesMetrics.Any())
					{
						UpdateWithRenderResult(ChartRenderResult.NoData());
					}
					else if (SumOnMultiselect && SeriesMetrics.Skip(1).Any())
					{
						var line = Generate.LinesSummed(c, DisplayedObjects, SeriesMetrics);
						UpdateWithRenderResult(line);
					}
					else
					{
						var line = Generate.LinesSeparate(c, DisplayedObjects, SeriesMetrics);
						UpdateWithRenderResult(line);
					}
				}
				else
				{
					if (NonSeriesYMetrics == null || !NonSeriesYMetrics.Any())
					{
						UpdateWithRenderResult(ChartRenderResult.NoData());
					}
					else if (NonSeriesXMetric == null)
					{
						// ScatterSorted's result is applied with null checks instead of through
						// UpdateWithRenderResult, so a null result clears the exporter and hides
						// the chart but leaves ChartReplacementMessage unchanged.
						if (NonSeriesYMetrics.Count() == 1)
						{
							var res = Generate.ScatterSorted(c, DisplayedObjects, NonSeriesYMetrics.Single());
							this.DataExporter = res?.Exporter;
							this.IsChartShowing = res?.RenderChart == true;
						}
						else
						{
							UpdateWithRenderResult(ChartRenderResult.NoData());
						}
					}
					else
					{
						var matched = Generate.ScatterMatched(c, DisplayedObjects, NonSeriesXMetric, NonSeriesYMetrics);
						// When ScatterMatched returns null, the output properties keep their
						// previous values.
						if (matched != null)
						{
							UpdateWithRenderResult(matched);
						}
					}
				}

				// Runs only when a generator asked for a chart. The Y axis is stretched to 1.2
				// times the largest first Y value, so a peak of 50 gives a maximum of 60; with a
				// peak of zero or less, the 0 to 1 range set by Reset stays.
				if (this.IsChartShowing)
				{
					c.ChartAreas[0].AxisX.MajorGrid.LineColor = System.Drawing.Color.LightGray;
					c.ChartAreas[0].AxisY.MajorGrid.LineColor = System.Drawing.Color.LightGray;

					var maxY = c.Series
						.SelectMany(s => s.Points)
						.Select(p => p.YValues[0])
						.Max();

					if (maxY > 0)
					{
						c.ChartAreas[0].AxisY.Minimum = 0;
						c.ChartAreas[0].AxisY.Maximum = maxY * 1.2;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure during generation is written to the Rhino command line and
				// swallowed, leaving the chart in whatever state it had reached.
				Rhino.RhinoApp.WriteLine("UMI internal error: Viewer chart regeneration failed (" + ex.Message + ")");
			}
		}

		/// <summary>
		/// Copies all three fields of a result, so NoData clears the exporter, hides the chart and
		/// clears the message in one step.
		/// </summary>
		private void UpdateWithRenderResult(ChartRenderResult res)
		{
			this.DataExporter = res.Exporter;
			this.IsChartShowing = res.RenderChart;
			this.ChartReplacementMessage = res.RenderMessageInsteadOfChart;
		}
	}
}

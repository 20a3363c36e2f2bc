using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace Umi.RhinoMaster.Viewer
{
	/// <summary>
	/// The "UMI results" panel: metric pickers over the results chart.
	/// </summary>
	[Guid("5D3B7C1E-8F0A-4B6E-9C2D-71A4E8B3F905")]
	public partial class ViewerControl : UserControl
	{
		public ViewerControl()
		{
			InitializeComponent();
		}

		private void SeriesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			((ViewerControlViewModel)DataContext).SelectedSeriesMetrics = seriesList.SelectedItems.Cast<MetricSettingsSeries>().ToArray();
		}
	}
}

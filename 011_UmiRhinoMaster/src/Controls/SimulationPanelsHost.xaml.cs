/*
 * Tab control host whose tab control takes keyboard focus on its first mouse press and on its
 * first double click.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Umi.RhinoMaster.Controls;

public partial class SimulationPanelsHost : UserControl
{
	public SimulationPanelsHost()
	{
		this.InitializeComponent();
	}

	private void TabControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
	{
		if (sender is TabControl tabControl)
		{
			tabControl.Focus();
            // Each handler unsubscribes itself, so it grabs focus only once.
            tabControl.PreviewMouseDown -= TabControl_PreviewMouseDown;
		}
	}

	private void TabControl_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		if (sender is TabControl tabControl)
		{
			tabControl.Focus();
            tabControl.PreviewMouseDoubleClick -= TabControl_PreviewMouseDoubleClick;
		}
	}

}

/*
 * Code-behind for a WPF user control that only loads its XAML content.
 */
using System.Windows.Controls;
using Umi.RhinoServices.Context;

namespace Umi.Daylight;

public partial class SimulationControl : UserControl
{
    public SimulationControl()
    {
        InitializeComponent();
    }
}

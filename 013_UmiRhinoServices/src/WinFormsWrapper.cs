using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Control = System.Windows.Controls.Control;

namespace Umi.RhinoServices;

/// <summary>
/// Wraps a Windows Forms UserControl up as a WPF control so it can be used with UMI.
/// </summary>
public partial class WinFormsWrapper : System.Windows.Controls.UserControl
{
    public WinFormsWrapper(System.Windows.Forms.UserControl hostedControl)
    {
        // Assigning the font to itself makes the control keep it as its own, so the value the host
        // would pass down does not replace it.
        hostedControl.Font = hostedControl.Font;

        // The host must exist, so this is called before Child is set.
        InitializeComponent();

        host.Child = hostedControl;
    }
}

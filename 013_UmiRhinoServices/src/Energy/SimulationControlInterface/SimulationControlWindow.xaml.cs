/*
 * Provides a single lazily created simulation control window owned by Rhino's main window, with
 * the view model taken from its DataContext. Closing the window only hides it, so the same
 * instance and view model stay alive, and its links run the UMI open-project and new-project
 * commands.
 */
using Rhino;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;

#pragma warning disable CA1001, S2931
namespace Umi.RhinoServices.Energy.SimulationControlInterface
{
  public partial class SimulationControlWindow : Window
  {
    private static SimulationControlWindow instance;

    internal static SimulationControlWindow Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new SimulationControlWindow();
          // Setting Rhino's main window as owner keeps this window above Rhino and minimizes it
          // along with Rhino.
          new WindowInteropHelper(Instance).Owner = RhinoApp.MainWindowHandle();
        }

        return instance;
      }
    }

    /// <summary>
    /// The cast throws if the DataContext is not a SimulationControlViewModel.
    /// </summary>
    internal SimulationControlViewModel ViewModel => (SimulationControlViewModel)DataContext;

    public SimulationControlWindow()
    {
      InitializeComponent();
    }

    private void OpenProjectLink_MouseDown(object sender, MouseButtonEventArgs e)
    {
      RhinoApp.RunScript("_UmiOpenProject", printEcho: true);
    }

    private void StartProjectLink_MouseDown(object sender, MouseButtonEventArgs e)
    {
      RhinoApp.RunScript("_UmiNewProject", printEcho: true);
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // Cancelling the close and hiding keeps the instance reusable, so the static field never
      // holds a closed window.
      e.Cancel = true;
      Hide();
    }
  }
}

/*
 * Splash window whose Close handler closes it from a routed event.
 */
namespace Umi.RhinoMaster;

using System.Windows;

public partial class SplashScreen : Window
{
  public SplashScreen()
  {
    InitializeComponent();
  }

  void Close(object sender, RoutedEventArgs e)
  {
    this.Close();
  }
}

/*
 * Attached property that lets a binding or setter close a WPF window by setting its DialogResult
 * whenever the property changes.
 */
namespace Umi.RhinoMaster;

using System.Windows;

public static class DialogCloser
{
  public static readonly DependencyProperty DialogResultProperty =
    DependencyProperty.RegisterAttached(
      "DialogResult",
      typeof(bool?),
      typeof(DialogCloser),
      new PropertyMetadata(DialogResultChanged));

  private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    // Targets that are not a Window are ignored, and any exception from setting DialogResult, such
    // as on a window not shown as a dialog, is swallowed.
    try
    {
      if (d is Window window && window is not null)
      {
        window.DialogResult = e.NewValue as bool?;
      }
    }
    catch (System.Exception)
    { }
  }

  public static void SetDialogResult(Window target, bool? value)
  {
    target.SetValue(DialogResultProperty, value);
  }
}

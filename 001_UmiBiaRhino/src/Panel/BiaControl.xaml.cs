/*
 * Code-behind for a WPF user control whose bindings read from the shared PanelViewModel.Instance.
 * When a hyperlink is clicked, it opens the link through the operating system and shows an error
 * box if that launch fails.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Umi.Bia.Rhino.Panel
{
    /// <summary>
    /// Interaction logic for BiaControl.xaml
    /// </summary>
    public partial class BiaControl : UserControl
    {
        public BiaControl()
        {
            // Every instance shares the one view model stored in PanelViewModel.Instance, which
            // the plugin creates when it loads.
            DataContext = PanelViewModel.Instance;
            InitializeComponent();
        }

        private void TextBlock_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TextBlock_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // UseShellExecute lets the operating system pick the application for the link's
                // absolute URI; Handled is set only when the launch succeeds.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                e.Handled = true;
            }
            catch (Exception ex)
            {
                try
                {
                    // Showing the message box is wrapped in its own try, so a failure here is
                    // swallowed rather than escaping the navigation event.
                    MessageBox.Show(
                        $"There was an error launching the foodprint site ({ex.Message}) - please contact UMI support if the problem persists.",
                        "Error launching foodprint site",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                catch
                {
                }
            }
        }
    }
}

/*
 * Code-behind that takes its view model from the DataContext set in XAML and forwards sort clicks
 * to it.
 */
namespace Umi.SiteAnalysis;

public partial class ModuleControl
{
    private readonly ModuleControlViewModel view;
    public ModuleControl()
    {
        InitializeComponent();
        view = (ModuleControlViewModel)DataContext;
    }

    /// <summary>
    /// The clicked element's Tag must hold an IComparer&lt;TemplateStatistics&gt;, or the cast
    /// throws.
    /// </summary>
    private void SortTemplates(object sender, System.Windows.RoutedEventArgs e) => view.SortTemplates((IComparer<TemplateStatistics>)((System.Windows.FrameworkElement)sender).Tag);
}

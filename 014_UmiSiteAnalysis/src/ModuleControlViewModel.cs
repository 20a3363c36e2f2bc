/*
 * Holds the most recently calculated site statistics for the panel and raises change notifications
 * so bindings refresh. Recalculation runs the UmiCalculateSiteStats Rhino command, and the static
 * Instance points to the most recently constructed view model so other code in the assembly can
 * reach it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Rhino;
using Umi.RhinoServices.Context;

namespace Umi.SiteAnalysis;

public class ModuleControlViewModel : INotifyPropertyChanged
{
    private SiteStatistics? lastCalculatedStats;

    public event PropertyChangedEventHandler? PropertyChanged;

    public ModuleControlViewModel()
    {
        // An empty handler keeps the event from ever being null.
        PropertyChanged += (s, e) => { };

        RecalculateStatisticsCommand = new RelayCommand(() =>
        {
            RhinoApp.RunScript("UmiCalculateSiteStats", true);
        });

        Instance = this;
    }

    public ICommand RecalculateStatisticsCommand { get; private set; }
    internal static ModuleControlViewModel? Instance { get; private set; }

    public SiteStatistics? LastCalculatedStatistics {
        get => lastCalculatedStats;
        set {
            lastCalculatedStats = value;
            // An empty property name tells WPF that every property changed, so LastCalculatedFar
            // refreshes along with the statistics.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }

    /// <summary>
    /// Null whenever no UMI context is current, even if statistics were calculated earlier.
    /// </summary>
    public double? LastCalculatedFar => UmiContext.Current is null ? null : LastCalculatedStatistics?.FloorAreaRatio;

    public void SortTemplates(IComparer<TemplateStatistics> comparer)
    {
        // Without calculated statistics there is nothing to sort.
        if (LastCalculatedStatistics is null) return;

        LastCalculatedStatistics = LastCalculatedStatistics.WithSortedTemplates(comparer);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }
}

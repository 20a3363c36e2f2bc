/*
 * Tracks the selected module panel tab and falsecolors the open project's visible buildings by
 * that panel whenever the selection changes or a project opens. The constructor makes itself the
 * static Instance and connects at once if the service container already exists; otherwise
 * ConnectToServices has to be called later.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.ModulePanels;

namespace Umi.RhinoMaster.ViewModels
{
    /// <summary>
    /// Behind the Simulate tab: one tab per registered module panel; the buildings are falsecolored
    /// by the panel of the selected tab.
    /// </summary>
    public class SimulationsViewModel : INotifyPropertyChanged
    {
        private int isConnectedToServices;
        /// <summary>
        /// Null until a tab is selected; while it is null, no falsecoloring takes place.
        /// </summary>
        private ModulePanelDefinition selectedPanel;

        public SimulationsViewModel()
        {
            if (ServiceContainer.Instance != null)
                ConnectToServices(ServiceContainer.Instance);
            // A later construction replaces Instance, so it always refers to the most recently
            // built view model.
            Instance = this;
        }

        public static SimulationsViewModel Instance { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ReadOnlyObservableCollection<ModulePanelDefinition> Panels { get; } = ModulePanelRegistrar.Instance.KnownPanels;

        public ModulePanelDefinition SelectedPanel
        {
            get => selectedPanel;
            set
            {
                // The old panel is told it lost selection before the new one is told it gained it;
                // either may be null.
                selectedPanel?.SelectionChanged(false);
                selectedPanel = value;
                selectedPanel?.SelectionChanged(true);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPanel)));
                FalsecolorAccordingToSelectedTab();
            }
        }

        public void ConnectToServices(ServiceContainer container)
        {
            if (Interlocked.Exchange(ref isConnectedToServices, 1) == 1)
                return;

            // A newly opened project is colored by the tab already selected.
            container.EventSource.ProjectOpened += (s, e) => FalsecolorAccordingToSelectedTab();
        }

        public void FalsecolorAccordingToSelectedTab()
        {
            var context = UmiContext.Current;
            if (context == null || selectedPanel == null)
                return;
            // Only the visible buildings are recolored.
            context.FalsecolorBuildings(context.Buildings.Visible, selectedPanel.Falsecolor);
        }
    }
}

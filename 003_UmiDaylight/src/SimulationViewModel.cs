/*
 * Backs the daylight panel's bindings. It mirrors the selection's cDA/sDA values and name, the
 * metric and mode held by ResultsVisualizationManager, and whether a run or a cancellation is in
 * progress. The run and cancel buttons script Rhino commands. The busy flags change only when
 * SimulationRunManager raises SimulationStarted or SimulationCancellationRequested, and they stay
 * set until that run's task ends. Metric and mode flow both ways: the bool setters push a choice
 * into the visualization manager, and its ConfigurationChanged event pushes changes back.
 */
using System.ComponentModel;
using System.Windows;
using Umi.Daylight.ResultsVisualization;
using Umi.RhinoServices.Context;
using ResultsVisualizationMode = Umi.Daylight.ResultsVisualization.ResultsVisualizationMode;

namespace Umi.Daylight;

/// <summary>
/// Represents the state of the GUI for Daylight simulations.
/// </summary>
public class SimulationViewModel : INotifyPropertyChanged
{
    private Metric metric;
    private ResultsVisualizationMode mode;
    private double? selectedCda;
    private double? selectedSda;
    private string selectedName;
    private bool isSimulationInProgress = false;
    private bool isCancellationRequested = false;
    /// <summary>
    /// Default label; OnSelectionChanged switches it between "Run All" and "Run Selected".
    /// </summary>
    private string simulationButtonText = "Run All";
    private string cancelButtonText = "Cancel";

    public SimulationViewModel()
    {
        RunSimulationCommand = new RelayCommand(RunSimulation);
        // The cancel command can run only while no cancellation is pending; the
        // IsCancellationRequested setter makes WPF requery this.
        CancelSimulationCommand = new RelayCommand(CancelSimulation, () => !isCancellationRequested);
        FalsecolorCommand = new RelayCommand(Falsecolor);

        // Skipped in the WPF designer, so design-time instances do not subscribe to the plugin's
        // singletons.
        if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
        {
            RegisterForSelectionEvents();
            RegisterForSimulationEvents();
            RegisterForPluginLoadEvents();
        }
    }

    #region Commands
    public RelayCommand RunSimulationCommand { get; }
    public RelayCommand CancelSimulationCommand { get; }
    public RelayCommand FalsecolorCommand { get; }
    #endregion

    #region Model properties
    public string SelectedMetricName => metric.ToString();
    /// <summary>
    /// Picks the fraction for the current metric and scales it by 100: a selected sDA of 0.42 shows
    /// as 42, and a null value stays null.
    /// </summary>
    public double? SelectedMetricValue => (metric == Metric.cDA ? selectedCda : selectedSda) * 100;
    public string SelectedName
    {
        get { return selectedName; }
        set
        {
            selectedName = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedName)));
        }
    }
    public bool IsSimulationInProgress
    {
        get { return isSimulationInProgress; }
        set
        {
            isSimulationInProgress = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSimulationInProgress)));
            // IsSimulationReady is derived from this flag, so its change is announced too.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSimulationReady)));
        }
    }
    public bool IsSimulationReady => !IsSimulationInProgress;
    public bool IsCancellationRequested
    {
        get { return isCancellationRequested; }
        set
        {
            isCancellationRequested = value;
            // The cancel command's CanExecute reads this flag, so WPF must be told to requery it.
            CancelSimulationCommand.RaiseCanExecuteChanged();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCancellationRequested)));
        }
    }
    public bool IsMetricCda
    {
        get { return metric == Metric.cDA; }
        set
        {
            // Any assigned value that differs from the current state selects cDA. True while sDA
            // is selected switches to cDA; false while cDA is selected keeps cDA but still
            // notifies. The sDA and mode setters below follow the same pattern.
            bool changed = (value != IsMetricCda);
            if (changed)
            {
                metric = Metric.cDA;
                // An empty property name tells WPF that every property changed, so the paired
                // option bindings and the shown metric value refresh together.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                Plugin.Instance.ResultsVisualizationManager.CurrentMetric = Metric.cDA;
            }
        }
    }
    public bool IsMetricSda
    {
        get { return metric == Metric.sDA; }
        set
        {
            bool changed = (value != IsMetricSda);
            if (changed)
            {
                metric = Metric.sDA;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                Plugin.Instance.ResultsVisualizationManager.CurrentMetric = Metric.sDA;
            }
        }
    }

    /// <summary>
    /// Building, Floors and Sensors act as a radio group over the one mode field, and each switch
    /// is also sent to the visualization manager.
    /// </summary>
    public bool IsModeBuildings
    {
        get { return mode == ResultsVisualizationMode.Building; }
        set
        {
            bool changed = (value != IsModeBuildings);
            if (changed)
            {
                mode = ResultsVisualizationMode.Building;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                Plugin.Instance.ResultsVisualizationManager.CurrentMode = ResultsVisualizationMode.Building;
            }
        }
    }

    public bool IsModeFloors
    {
        get { return mode == ResultsVisualizationMode.Floors; }
        set
        {
            bool changed = (value != IsModeFloors);
            if (changed)
            {
                mode = ResultsVisualizationMode.Floors;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                Plugin.Instance.ResultsVisualizationManager.CurrentMode = ResultsVisualizationMode.Floors;
            }
        }
    }

    public bool IsModeSensors
    {
        get { return mode == ResultsVisualizationMode.Sensors; }
        set
        {
            bool changed = (value != IsModeSensors);
            if (changed)
            {
                mode = ResultsVisualizationMode.Sensors;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                Plugin.Instance.ResultsVisualizationManager.CurrentMode = ResultsVisualizationMode.Sensors;
            }
        }
    }

    public string SimulationButtonText
    {
        get { return simulationButtonText; }
        set
        {
            simulationButtonText = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SimulationButtonText)));
        }
    }

    public string CancelButtonText
    {
        get { return cancelButtonText; }
        set
        {
            cancelButtonText = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CancelButtonText)));
        }
    }
    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The run state is not set here; it changes only through SimulationStarted.
    /// </summary>
    private void RunSimulation()
    {
        Rhino.RhinoApp.RunScript("-UmiSimulateDaylight", true);
    }

    private void CancelSimulation()
    {
        Rhino.RhinoApp.RunScript("-UmiCancelDaylightSimulation", true);
    }
    
    private void Falsecolor()
    {
        // Recolors all visible buildings, passing the visualization manager's
        // GetBuildingFalsecolor as the colour source.
        UmiContext.Current.FalsecolorBuildings(
            UmiContext.Current.Buildings.Visible,
            Plugin.Instance.ResultsVisualizationManager.GetBuildingFalsecolor);
    }
    
    private void RegisterForPluginLoadEvents()
    {
        Plugin.Loaded += OnPluginLoaded;
    }

    private void RegisterForSelectionEvents()
    {
        SelectionManager.Instance.SelectionChanged += OnSelectionChanged;
        // Called once straight away, so the fields reflect whatever is already selected when the
        // view model is built.
        OnSelectionChanged(SelectionManager.Instance, new EventArgs());
    }

    private void RegisterForSimulationEvents()
    {
        SimulationRunManager.Instance.SimulationStarted += OnSimulationStarted;
        SimulationRunManager.Instance.SimulationCancellationRequested += OnSimulationCancellationRequested;
    }

    private void OnPluginLoaded(object sender, EventArgs e)
    {
        // The manager is reached through the loaded plugin, so its current mode and metric replace
        // the field defaults here and then ConfigurationChanged keeps them in sync.
        if (sender is Plugin p)
        {
            p.ResultsVisualizationManager.ConfigurationChanged += OnVisualizationConfigurationChanged;
            mode = p.ResultsVisualizationManager.CurrentMode;
            metric = p.ResultsVisualizationManager.CurrentMetric;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }

    /// <summary>
    /// async void because it is an event handler. The flag stays true until the run's task
    /// finishes. The manager faults that task on failure, so the empty catch keeps such failures
    /// from escaping the handler.
    /// </summary>
    private async void OnSimulationStarted(object sender, InProgressSimulationEventArgs e)
    {
        try
        {
            IsSimulationInProgress = true;
            await e.Simulation;
        }
        catch { } // exceptions are caught and handled in SimulationRunManager
        finally
        {
            IsSimulationInProgress = false;
        }
    }

    private async void OnSimulationCancellationRequested(object sender, InProgressSimulationEventArgs e)
    {
        try
        {
            // Disables the cancel command until the run's task finishes, so repeated clicks do
            // nothing.
            SetCancellationRequested();
            await e.Simulation;
        }
        catch { } // exceptions are caught and handled in SimulationRunManager
        finally
        {
            ClearCancellationRequested();
        }
    }

    private void OnSelectionChanged(object sender, EventArgs e)
    {
        SelectionManager selection = (SelectionManager)sender;
        selectedCda = selection.SelectedCda;
        selectedSda = selection.SelectedSda;
        SelectedName = selection.SelectedName;
        // The label reflects whether anything is selected; for example, 3 selected objects give
        // "Run Selected".
        SimulationButtonText = selection.SelectedObjectCount > 0 ? "Run Selected" : "Run All";
        // These two are computed from the fields set directly above, so they must be announced
        // explicitly.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedMetricName)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedMetricValue)));
    }

    private void OnVisualizationConfigurationChanged(object sender, VisualizationConfigurationChangedEventArgs e)
    {
        // The fields are set directly rather than through the bool setters, so the change is not
        // sent back to the manager that raised it.
        metric = e.Metric;
        mode = e.Mode;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }

    private void SetCancellationRequested()
    {
        IsCancellationRequested = true;
        CancelButtonText = "Cancelling...";
    }

    private void ClearCancellationRequested()
    {
        IsCancellationRequested = false;
        CancelButtonText = "Cancel";
    }
}

/*
 * Backs the simulation control window with the three run commands, the chosen command, progress
 * and status values, and counts of buildings and of buildings with results. It keeps a set of
 * building Ids and a list of result object Ids, rebuilt from the context whenever a project opens
 * and updated from UMI events for added buildings, removed buildings and database updates. Each
 * change raises PropertyChanged for the properties derived from it, so bindings stay current.
 * RunStatus is a set of flags that the SetIs* methods switch one at a time, and pause requests are
 * forwarded to IPauseController listeners through PauseRequestStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy.SimulationControlInterface.Commands;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoServices.Energy.SimulationControlInterface
{
  class SimulationControlViewModel : INotifyPropertyChanged, IPauseController
  {
    /// <summary>
    /// Enumerates the same command instances that the properties expose, in the fixed order
    /// RunSelected, RunUnsimulated, RunAll.
    /// </summary>
    public class SimulationCommandSet : IEnumerable<ISelectableCommand>
    {
      public RunAllBuildingsCommand RunAll { get; } = new RunAllBuildingsCommand();
      public RunSelectedBuildingsCommand RunSelected { get; } = new RunSelectedBuildingsCommand();
      public RunUnsimulatedBuildingsCommand RunUnsimulated { get; } = new RunUnsimulatedBuildingsCommand();

      private readonly List<ISelectableCommand> commands;

      public SimulationCommandSet()
      {
        commands = new List<ISelectableCommand>
        {
          RunSelected,
          RunUnsimulated,
          RunAll,
        };
      }

      public IEnumerator<ISelectableCommand> GetEnumerator() => commands.GetEnumerator();
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => commands.GetEnumerator();
    }

    public SimulationCommandSet SimulationCommands { get; } = new SimulationCommandSet();

    /// <summary>
    /// Both default to no-ops, so invoking them before anything is assigned does nothing.
    /// </summary>
    internal Action FalsecolorAccordingToSelectedTab { get; set; } = () => { };
    internal Action NotifySimulatorsOfResultsPurge { get; set; } = () => { };

    public SimulationControlViewModel()
    {
      // Assigned through the field, so no notification fires during construction.
      selectedSimulationCommand = SimulationCommands.RunSelected;

      var umiContext = UmiContext.Current;
      if (umiContext != null)
      {
        HandleNewUmiContext(umiContext);
      }

      // An empty property name means that every property changed, so the broadcast from
      // HandleNewUmiContext also reaches pause listeners; the event argument is true when a pause
      // has been requested.
      PropertyChanged += (s, e) =>
      {
        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(IsPauseNotRequested))
        {
          PauseRequestStatusChanged?.Invoke(this, !IsPauseNotRequested);
        }
      };

      UmiEventSource.Instance.BuildingsAdded += OnBuildingsAdded;
      UmiEventSource.Instance.BuildingsRemoved += OnBuildingsRemoved;
      UmiEventSource.Instance.DatabaseUpdated += OnDatabaseUpdated;

      // On close only the project-open flags are re-raised; building and result Ids are left as
      // they are until the next open.
      UmiEventSource.Instance.ProjectClosed += (_, _) =>
      {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNoProjectOpen)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsProjectOpen)));
      };

      UmiEventSource.Instance.ProjectOpened += (_, context) =>
      {
        HandleNewUmiContext(context);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNoProjectOpen)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsProjectOpen)));
      };
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler<bool> PauseRequestStatusChanged;

    public int BuildingCount => buildingIds.Count;

    /// <summary>
    /// Counts the building Ids that also appear among the result object Ids. Example: buildings {A,
    /// B, C} and results [B, C, D] give 2.
    /// </summary>
    public int BuildingsWithResultsCount => buildingIds.Intersect(energyResultObjectIds).Count();

    public string CancelButtonText
    {
      // When no cancel command is set, null == false is false, so the text reads "Cancel
      // simulation"; the waiting text appears only once CanExecute returns false.
      get => CancelCommand?.CanExecute(null) == false ? "Cancellation requested, please wait..." : "Cancel simulation";
    }

    public CancelCommand CancelCommand
    {
      get => cancelCommand;

      // Only the first non-null value is accepted; later assignments and null are ignored, so the
      // handler that refreshes CancelButtonText is attached only once.
      set
      {
        if (value != null && cancelCommand == null)
        {
          cancelCommand = value;
          cancelCommand.CanExecuteChanged += (_, _) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CancelButtonText)));
        }
      }
    }

    public string CurrentActivityDescription
    {
      get => currentActivityDescription;

      set
      {
        if (currentActivityDescription != value)
        {
          currentActivityDescription = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentActivityDescription)));
        }
      }
    }

    public int CurrentTicks
    {
      get => currentTicks;

      set
      {
        if (currentTicks != value)
        {
          currentTicks = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentTicks)));
        }
      }
    }

    public bool IsBatchSizeEditable => IsSimulationBatched && RunStatus.HasFlag(RunStatus.NotRunning);

    public bool IsNoProjectOpen => !IsProjectOpen;

    public bool IsPauseNotRequested
    {
      get => isPauseNotRequested;

      set
      {
        if (isPauseNotRequested != value)
        {
          isPauseNotRequested = value;
          // PauseButtonMessage is raised as well because its text depends on this value.
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPauseNotRequested)));
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PauseButtonMessage)));
        }
      }
    }

    public bool IsProjectOpen => UmiContext.Current != null;  

    public bool IsProgressIndeterminate
    {
      get => isProgressIndeterminate;

      set
      {
        if (isProgressIndeterminate != value)
        {
          isProgressIndeterminate = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsProgressIndeterminate)));
        }
      }
    }

    public bool IsSimulationBatched
    {
      // Reads false without an open project, and writes are then ignored; the value lives in the
      // project settings, not in this view model.
      get => UmiContext.Current?.ProjectSettings.IsEnergySimulationBatched ?? false;

      set
      {
        var umiContext = UmiContext.Current;
        if (umiContext != null && umiContext.ProjectSettings.IsEnergySimulationBatched != value)
        {
          umiContext.ProjectSettings.IsEnergySimulationBatched = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBatchSizeEditable)));
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSimulationBatched)));
        }
      }
    }

    public int MaxBatchSize
    {
      // Reads 0 without an open project.
      get => UmiContext.Current?.ProjectSettings.MaxEnergySimulationBatchSize ?? default;

      set
      {
        var umiContext = UmiContext.Current;
        if (umiContext != null && umiContext.ProjectSettings.MaxEnergySimulationBatchSize != value)
        {
          umiContext.ProjectSettings.MaxEnergySimulationBatchSize = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MaxBatchSize)));
        }
      }
    }

    public int MaxTicks
    {
      get => maxTicks;

      set
      {
        if (maxTicks != value)
        {
          maxTicks = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MaxTicks)));
        }
      }
    }

    public string PauseButtonMessage
    {
      // Paused takes precedence; otherwise the text depends on whether a pause has already been
      // requested.
      get => RunStatus.HasFlag(RunStatus.Paused)
        ? "Resume"
        : IsPauseNotRequested ? "Running, click to pause after current group" : "Will pause after current group";
    }

    public RunStatus RunStatus
    {
      get => runStatus;

      set
      {
        if (runStatus != value)
        {
          runStatus = value;
          // IsBatchSizeEditable and PauseButtonMessage are raised too, because both are computed
          // from RunStatus.
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBatchSizeEditable)));
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PauseButtonMessage)));
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RunStatus)));
        }
      }
    }

    public ISelectableCommand SelectedSimulationCommand
    {
      get => selectedSimulationCommand;

      set
      {
        if (selectedSimulationCommand != value)
        {
          selectedSimulationCommand = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedSimulationCommand)));
        }
      }
    }

    /// <summary>
    /// Each SetIs* method reads RunStatus, changes one flag and writes back through the setter, so
    /// notifications fire only when the value actually changes.
    /// </summary>
    public void SetIsPausable(bool isPausable)
    {
      if (isPausable)
      {
        RunStatus |= RunStatus.Pausable;
      }
      else
      {
        RunStatus &= ~RunStatus.Pausable;
      }
    }

    public void SetIsPaused(bool isPaused)
    {
      if (isPaused)
      {
        RunStatus |= RunStatus.Paused;
      }
      else
      {
        RunStatus &= ~RunStatus.Paused;
      }
    }

    public void SetIsRunning(bool isRunning)
    {
      void doAction()
      {
        if (isRunning)
        {
          // A new run starts with no pending pause request.
          IsPauseNotRequested = true;
          RunStatus |= RunStatus.Running;
          // Running and NotRunning are switched in two separate assignments, so listeners may get
          // two rounds of notifications for one call.
          RunStatus &= ~RunStatus.NotRunning;
        }
        else
        {
          RunStatus |= RunStatus.NotRunning;
          RunStatus &= ~RunStatus.Running;
        }
      }

      // The bound properties are changed on the window's UI thread; Dispatcher.Invoke blocks the
      // calling thread until doAction has finished there.
      if (SimulationControlWindow.Instance.Dispatcher.CheckAccess())
      {
        doAction();
      }
      else
      {
        SimulationControlWindow.Instance.Dispatcher.Invoke(doAction);
      }
    }

    private IEnumerable<Guid> GetEnergyObjectIds(Core.IUmiDatabaseInterface database)
    {
      // Non-GUID Ids are dropped by SelectMany over zero or one element. The query is lazy, so
      // callers materialize it with ToList.
      return database.GetObjects(MetricName.All)
        .SelectMany(o => Guid.TryParse(o.Id, out var id) ? Enumerable.Repeat(id, 1) : Enumerable.Empty<Guid>());
    }

    private void OnBuildingsAdded(object sender, BuildingsAddedEventArgs e)
    {
      // Additions are ignored while no project is open; removals have no such check.
      if (UmiContext.Current == null)
        return;

      // UnionWith ignores Ids that are already present.
      buildingIds.UnionWith(e.NewBuildings.Select(b => b.Id));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildingCount)));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildingsWithResultsCount)));
    }

    private void OnBuildingsRemoved(object sender, BuildingsRemovedEventArgs e)
    {
      foreach (var buildingId in e.RemovedBuildingIds)
      {
        buildingIds.Remove(buildingId);
      }

      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildingCount)));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildingsWithResultsCount)));
    }

    private void OnDatabaseUpdated(object sender, Core.DatabaseUpdateEventArgs e)
    {
      // The whole list is rebuilt from the database on every update rather than patched.
      energyResultObjectIds = GetEnergyObjectIds(e.Database).ToList();
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildingsWithResultsCount)));
    }

    private void HandleNewUmiContext(UmiContext context)
    {
      buildingIds = context.Buildings.All.Select(b => b.Id).ToHashSet();
      energyResultObjectIds = GetEnergyObjectIds(context.Database).ToList();
      // Uses all buildings, not just visible ones; the empty property name asks bindings to
      // refresh every property.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }

    private CancelCommand cancelCommand;
    private string currentActivityDescription;
    private HashSet<Guid> buildingIds = new HashSet<Guid>();
    private int currentTicks;
    private IReadOnlyCollection<Guid> energyResultObjectIds = Array.Empty<Guid>();
    private bool isPauseNotRequested;
    private bool isProgressIndeterminate;
    private int maxTicks = 1;
    private RunStatus runStatus = RunStatus.NotRunning;
    private ISelectableCommand selectedSimulationCommand;
  }
}

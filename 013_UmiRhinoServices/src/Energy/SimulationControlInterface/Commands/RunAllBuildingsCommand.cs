/*
 * Deletes every stored operational energy result and then sends all visible buildings to the
 * energy simulation dispatcher. It returns quietly without an open project, warns and stops when
 * no building is visible, and asks for confirmation only when results already exist. Any exception
 * is written to the Rhino command line through the facade property instead of being rethrown.
 */
using Rhino;
using System;
using System.Linq;
using System.Windows;
using Umi.Core;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoServices.Energy.SimulationControlInterface.Commands
{
  internal sealed class RunAllBuildingsCommand : ISelectableCommand
  {
    public string DisplayText => "Delete existing operational energy results and simulate all buildings";

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => true;

    public override bool Equals(object obj) => obj is RunAllBuildingsCommand;

    public void Execute(object _)
    {
      try
      {
        var umiContext = Context.UmiContext.Current;
        if (umiContext == null)
          return;

        var dispatcher = EnergySimulationDispatcher.Instance;
        if (dispatcher == null)
          throw new InvalidOperationException($"UMI internal error: No energy simulation dispatcher is set");

        if (!umiContext.Buildings.Visible.Any())
        {
          MessageBox.Show("The project has no visible buildings, so nothing will be simulated.",
            caption: "Nothing to simulate", button: MessageBoxButton.OK, icon: MessageBoxImage.Warning);
          return;
        }

        // The count of result objects is shown to the user as the number of buildings whose
        // results will be lost.
        var numberOfExistingResults = umiContext.Database.GetObjects(MetricName.All).Count();

        // The && short-circuits, so with zero results no dialog appears and deletion proceeds at
        // once; only Cancel stops the run.
        if (numberOfExistingResults > 0
          && MessageBox.Show($"Existing simulation results for {numberOfExistingResults} building(s) will be deleted - are you sure?",
            caption: "Confirm results deletion", button: MessageBoxButton.OKCancel, icon: MessageBoxImage.Warning) is MessageBoxResult.Cancel)
        {
          return;
        }

        // Deletions are flushed before the window's view model is told about the purge and
        // re-colors the display, so both act on a database that no longer holds the series.
        umiContext.Database.DeleteSeries(MetricName.All);
        umiContext.Database.FlushDeletions();
        SimulationControlWindow.Instance.ViewModel.NotifySimulatorsOfResultsPurge();
        SimulationControlWindow.Instance.ViewModel.FalsecolorAccordingToSelectedTab();

        // The visible buildings are copied to a list here, so the run uses the set as it stood at
        // this moment.
        dispatcher.Run(RhinoDoc.ActiveDoc, umiContext, umiContext.Buildings.Visible.ToList(), global::Rhino.Commands.RunMode.Interactive, false);
      }
      catch (Exception e)
      {
        // Rhino here is the facade property declared below, not the Rhino namespace.
        Rhino.WriteLine($"UMI internal error: {e.Message}");
      }
    }

    /// <summary>
    /// All instances compare equal, so a constant hash code keeps hashing consistent with Equals.
    /// </summary>
    public override int GetHashCode() => default;

    /// <summary>
    /// True when both sides are null or both are non-null, so any two instances are equal.
    /// </summary>
    public static bool operator ==(RunAllBuildingsCommand left, RunAllBuildingsCommand right) => left is null == right is null;

    public static bool operator !=(RunAllBuildingsCommand left, RunAllBuildingsCommand right) => !(left == right);

    public IRhinoFacade Rhino { get; set; } = new RhinoFacade();
  }
}

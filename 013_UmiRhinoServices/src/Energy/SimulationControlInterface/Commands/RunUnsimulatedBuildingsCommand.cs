/*
 * Simulates only the visible buildings that have no stored operational energy results, leaving
 * existing results in place. It collects the Ids of all result objects, keeps those that parse as
 * GUIDs, and passes the visible buildings whose Id is not among them to the dispatcher. Warnings
 * stop the run when no building is visible or every visible building already has results; without
 * an open project nothing happens, and exceptions go to the command line through the facade.
 */
using Rhino;
using System;
using System.Linq;
using System.Windows;
using Umi.Core;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoServices.Energy.SimulationControlInterface.Commands
{
  internal sealed class RunUnsimulatedBuildingsCommand : ISelectableCommand
  {
    public string DisplayText => "Simulate all buildings without existing operational energy results";

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => true;

    public override bool Equals(object obj) => obj is RunUnsimulatedBuildingsCommand;

    public void Execute(object _)
    {
      try
      {
        var umiContext = Context.UmiContext.Current;
        if (umiContext != null)
        {
          var dispatcher = EnergySimulationDispatcher.Instance;
          if (dispatcher == null)
            throw new InvalidOperationException($"UMI internal error: No energy simulation dispatcher is set");

          // SelectMany over zero or one element drops Ids that are not GUIDs; the HashSet gives
          // constant-time lookups. Example: Ids "abc" and a valid GUID G yield the set {G}.
          var idsOfBuildingsWithResults = umiContext.Database.GetObjects(MetricName.All)
            .SelectMany(o => Guid.TryParse(o.Id, out var guid) ? Enumerable.Repeat(guid, 1) : Enumerable.Empty<Guid>())
            .ToHashSet();

          // Example: visible buildings B1 with Id G and B2 with another Id give the list [B2].
          var buildingsToOperate = umiContext.Buildings.Visible
            .Where(b => !idsOfBuildingsWithResults.Contains(b.Id))
            .ToList();

          // With no visible buildings the filtered list is also empty, so this check must come
          // before the next one for the user to see the right message.
          if (!umiContext.Buildings.Visible.Any())
          {
            MessageBox.Show("The project has no visible buildings, so nothing will be simulated.",
              caption: "Nothing to simulate", button: MessageBoxButton.OK, icon: MessageBoxImage.Warning);
            return;
          }

          if (!buildingsToOperate.Any())
          {
            MessageBox.Show("All buildings have pre-existing simulation results, so nothing will be simulated.",
              caption: "Nothing to simulate", button: MessageBoxButton.OK, icon: MessageBoxImage.Warning);
            return;
          }

          // Unlike the run-all command, nothing is deleted first; only the filtered buildings are
          // passed on.
          dispatcher.Run(RhinoDoc.ActiveDoc, umiContext, buildingsToOperate, global::Rhino.Commands.RunMode.Interactive, false);
        }
      }
      catch (Exception e)
      {
        Rhino.WriteLine($"UMI internal error: {e.Message}");
      }
    }

    public override int GetHashCode() => default;

    public static bool operator ==(RunUnsimulatedBuildingsCommand left, RunUnsimulatedBuildingsCommand right) => left is null == right is null;

    public static bool operator !=(RunUnsimulatedBuildingsCommand left, RunUnsimulatedBuildingsCommand right) => !(left == right);

    internal IRhinoFacade Rhino { get; set; } = new RhinoFacade();
  }
}

/*
 * Offers a "simulate selected buildings" command that runs the _UmiSimulateEnergy Rhino script
 * when executed. It can execute only while a project is open and at least one visible building is
 * selected in the active document. While a project is open it listens to Rhino's select, deselect
 * and deselect-all events and raises CanExecuteChanged on each, so bound controls query CanExecute
 * again.
 */
using System;
using System.Linq;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices.Energy.SimulationControlInterface.Commands
{
  internal sealed class RunSelectedBuildingsCommand : ISelectableCommand
  {
    public RunSelectedBuildingsCommand()
    {
      // If a project is already open when the command is built, OnProjectOpened is called directly
      // so selection tracking starts without waiting for the next open event.
      UmiEvents.UmiEventSource.Instance.ProjectOpened += OnProjectOpened;
      UmiEvents.UmiEventSource.Instance.ProjectClosed += OnProjectClosed;
      if (UmiContext.Current != null)
      {
        OnProjectOpened(this, UmiContext.Current);
      }
    }

    public string DisplayText => "Simulate selected buildings";

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      var umiContext = UmiContext.Current;
      // The selection is read afresh on every call; the UI learns that the answer may have changed
      // only through CanExecuteChanged.
      return umiContext != null && RhinoExtensions.GetSelectedBuildings(Rhino.RhinoDoc.ActiveDoc, umiContext.Buildings.Visible).Any();
    }

    public override bool Equals(object obj) => obj is RunSelectedBuildingsCommand;

    /// <summary>
    /// The parameter is ignored; the work goes through the command line, with echo, rather than
    /// calling the dispatcher directly.
    /// </summary>
    public void Execute(object _) => Rhino.RhinoApp.RunScript("_UmiSimulateEnergy", printEcho: true);

    public override int GetHashCode() => default;

    /// <summary>
    /// Removes exactly the three handlers that OnProjectOpened adds, so selection changes stop
    /// raising CanExecuteChanged once no project is open.
    /// </summary>
    private void OnProjectClosed(object sender, EventArgs e)
    {
      Rhino.RhinoDoc.SelectObjects -= OnSelectionChanged;
      Rhino.RhinoDoc.DeselectObjects -= OnSelectionChanged;
      Rhino.RhinoDoc.DeselectAllObjects -= OnDeselectAllObjects;
    }

    private void OnProjectOpened(object sender, UmiContext e)
    {
      Rhino.RhinoDoc.DeselectAllObjects += OnDeselectAllObjects;
      Rhino.RhinoDoc.DeselectObjects += OnSelectionChanged;
      Rhino.RhinoDoc.SelectObjects += OnSelectionChanged;
    }

    private void OnDeselectAllObjects(object sender, Rhino.DocObjects.RhinoDeselectAllObjectsEventArgs e)
    {
      CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnSelectionChanged(object sender, Rhino.DocObjects.RhinoObjectSelectionEventArgs e)
    {
      CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public static bool operator ==(RunSelectedBuildingsCommand left, RunSelectedBuildingsCommand right) => left is null == right is null;

    public static bool operator !=(RunSelectedBuildingsCommand left, RunSelectedBuildingsCommand right) => !(left == right);
  }
}

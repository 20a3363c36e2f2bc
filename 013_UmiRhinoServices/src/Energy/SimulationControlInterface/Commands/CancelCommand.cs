/*
 * Exposes cancelling a running energy simulation as a WPF command. Enablement follows the
 * dispatcher's IsCancellationRequestable flag, and change notifications are raised on the UI
 * thread. Executing runs a Rhino script command instead of calling the dispatcher directly.
 */
using System.Windows.Input;
using System.Windows.Threading;

namespace Umi.RhinoServices.Energy.SimulationControlInterface.Commands;

/// <summary>
/// Command that requests any running simulation to stop.
/// </summary>
internal class CancelCommand : ICommand
{
    public CancelCommand(IEnergySimulationDispatcher energySimulationDispatcher, Dispatcher uiDispatcher)
    {
        this.energySimulationDispatcher = energySimulationDispatcher;
        energySimulationDispatcher.CancellationRequestableChanged +=
            (s, _) =>
            {
                // If this is already the UI thread, the event is raised directly. Otherwise Invoke
                // marshals it there synchronously, so bound controls re-query CanExecute on their
                // owning thread.
                if (uiDispatcher.CheckAccess())
                    this.CanExecuteChanged?.Invoke(s, EventArgs.Empty);
                else
                    uiDispatcher.Invoke(() => this.CanExecuteChanged?.Invoke(s, EventArgs.Empty));
            };
    }
        
    #region ICommand Implementation
    public event EventHandler? CanExecuteChanged;
        
    public bool CanExecute(object? a) => this.energySimulationDispatcher.IsCancellationRequestable;

    public void Execute(object? a)
    {
        var command = $"UmiCancelEnergySimulation";
        // The true argument echoes the command to Rhino's command line.
        Rhino.RhinoApp.RunScript(command, true);
    }
    #endregion
        
    #region Private Fields
    private readonly IEnergySimulationDispatcher energySimulationDispatcher;
    #endregion
}

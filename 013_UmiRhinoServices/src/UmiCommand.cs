using Rhino;
using Rhino.Commands;
using System.Threading.Tasks;
using System.Windows;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;

namespace Umi.RhinoServices;

/// <summary>
/// The base class for any command that requires an UMI project to operate.
/// </summary>
public abstract class UmiCommand : Command
{
    /// <summary>
    /// Returns an already finished task when no dispatcher exists, so awaiting it never blocks.
    /// </summary>
    protected Task CurrentEnergySimulation => EnergySimulationDispatcher.Instance?.CurrentSimulationTask ?? Task.FromResult(0);

    /// <summary>
    /// Reports no simulation running when there is no dispatcher.
    /// </summary>
    protected bool IsEnergySimulationInProgress => EnergySimulationDispatcher.Instance?.IsSimulationRunning ?? false;

    /// <summary>
    /// Command execution handler. Unlike <see cref="Rhino.Commands.Command.RunCommand"/>, this method only gets called
    /// when an UMI project is loaded.
    /// </summary>
    public abstract Rhino.Commands.Result Run(RhinoDoc doc, UmiContext context, RunMode mode);
    #region Implementation details
    /// <summary>
    /// Sealed so every subclass gets the project check before Run.
    /// </summary>
    protected sealed override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var context = UmiContext.Current;
        if (context == null)
        {
            // The message box is shown only when interactive, so scripted runs do not block.
            NotifyNoProject(mode);
            return Rhino.Commands.Result.Failure;
        }

        return Run(doc, context, mode);
    }

    void NotifyNoProject(RunMode runMode)
    {
        if (runMode == RunMode.Interactive)
        {
            MessageBox.Show("Please create or open an UMI project before running this command", "No UMI project loaded", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        // Written to the command line in every mode.
        RhinoApp.WriteLine("Please create or open an UMI project before running this command");
    }

    #endregion
}

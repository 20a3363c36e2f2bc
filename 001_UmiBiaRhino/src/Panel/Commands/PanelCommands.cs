using System;
using System.Windows.Input;

namespace Umi.Bia.Rhino.Panel.Commands
{
    /// <summary>
    /// The panel's buttons run the plug-in's Rhino commands, so they behave as typed at the command line.
    /// </summary>
    public abstract class RhinoCommandButton(string commandName) : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => global::Rhino.RhinoApp.RunScript("_" + commandName, false);

        protected void OnCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class ExportFoodprintCommand() : RhinoCommandButton("UmiExportFoodprint");

    public class ImportFoodprintCommand() : RhinoCommandButton("UmiImportFoodprint");

    /// <summary>
    /// Disabled while the simulator's run is in flight.
    /// </summary>
    public class SimulateFarmsCommand : RhinoCommandButton
    {
        private readonly FarmSimulator simulator;

        public SimulateFarmsCommand(FarmSimulator simulator) : base("UmiSimulateFarms")
        {
            this.simulator = simulator;
            // Runs start and end on a worker thread; WPF asks again on the UI thread.
            simulator.IsRunningChanged += (s, running) => global::Rhino.RhinoApp.InvokeOnUiThread(new Action(OnCanExecuteChanged));
        }

        public override bool CanExecute(object parameter) => !simulator.IsSimulationRunning;
    }
}

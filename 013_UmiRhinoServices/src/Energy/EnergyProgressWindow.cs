/*
 * Progress window for energy simulations whose cancel action runs the UmiCancelEnergySimulation
 * Rhino command with echo on.
 */
using Umi.RhinoServices.Progress;
using Rhino;
using Umi.RhinoServices;

namespace Umi.RhinoServices.Energy
{
    internal class EnergyProgressWindow : ProgressWindow
    {
        public EnergyProgressWindow()
        {
            Title = "UMI Energy";
            ViewModel.CancellationAction = () => RhinoApp.RunScript("UmiCancelEnergySimulation", true);
        }
    }
}

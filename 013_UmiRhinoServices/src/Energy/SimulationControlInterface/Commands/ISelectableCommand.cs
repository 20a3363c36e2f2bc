/*
 * A WPF ICommand that also carries text to display.
 */
using System.Windows.Input;

namespace Umi.RhinoServices.Energy.SimulationControlInterface.Commands
{
    internal interface ISelectableCommand : ICommand
    {
        string DisplayText { get; }
    }
}

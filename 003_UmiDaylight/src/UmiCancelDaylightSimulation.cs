/*
 * Rhino command that asks the shared SimulationRunManager to cancel the running simulation,
 * returning Success if a request was made, Cancel if none is running, and Failure with the message
 * if it throws.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;

namespace Umi.Daylight;

[Guid("8B63A379-0149-4DB4-A109-5E970AB9F0F0")]
public class UmiCancelDaylightSimulation : Command
{
    public override string EnglishName => nameof(UmiCancelDaylightSimulation);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        try
        {
            // This notice prints before the check, so it also appears when no simulation is
            // running.
            RhinoApp.WriteLine("UMI daylight: Simulation cancellation requested. Please wait for the simulation to " +
                               "cancel...");
            if (SimulationRunManager.Instance.TryRequestCurrentSimulationCancellation())
            {
                return Result.Success;
            }
            
            RhinoApp.WriteLine("UMI daylight: No simulation is currently running.");
            return Result.Cancel;
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine("UMI daylight error: " + e.Message);
            return Result.Failure;
        }
    }
}

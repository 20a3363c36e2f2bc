/*
 * Rhino command that asks the shared energy simulation dispatcher to cancel the running
 * simulation; it only requests cancellation and returns at once. A missing dispatcher is reported
 * as a failure. No running simulation, or a cancellation already in progress, is reported with
 * Result.Nothing, so repeated calls never request cancellation twice.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices.Energy;

namespace Umi.RhinoMaster.RhinoCommands;

[Guid("A6BC6581-7DF2-4F37-956B-8064695C4E5E")]
public class UmiCancelEnergySimulation : Command
{
    public override string EnglishName => "UmiCancelEnergySimulation";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var dispatcher = EnergySimulationDispatcher.Instance;

        if (dispatcher == null)
        {
            RhinoApp.WriteLine("UMI internal error: No energy simulation dispatcher exists. Please report this error to UMI support.");
            return Result.Failure;
        }

        if (!dispatcher.IsSimulationRunning)
        {
            RhinoApp.WriteLine("No energy simulation is currently in progress.");
            return Result.Nothing;
        }

        if (dispatcher.IsCancellationRequested)
        {
            RhinoApp.WriteLine("Energy simulation cancellation is in progress.");
            return Result.Nothing;
        }

        dispatcher.RequestCancellation();
        RhinoApp.WriteLine("Energy simulation cancellation requested. Please wait...");
        return Result.Success;
    }
}

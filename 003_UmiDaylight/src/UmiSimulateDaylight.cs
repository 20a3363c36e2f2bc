using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices.Parallelism;

namespace Umi.Daylight;

/// <summary>
/// Starts a daylight simulation of the selected visible buildings (all visible ones when none is
/// selected) in the background; its files go to the temporary daylight folder.
/// </summary>
[Guid("5E0C2D7A-3B1F-4C8E-9A6D-2F4B7C1E8D90")]
public class UmiSimulateDaylight : Command
{
    public override string EnglishName => nameof(UmiSimulateDaylight);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        if (SimulationRunManager.Instance.TryStartNewSimulation(doc, Constants.TempFileDir, ParallelismSettings.Current.AvailableCores).Item1)
            return Result.Success;

        RhinoApp.WriteLine("UMI daylight: A simulation is already running.");
        return Result.Cancel;
    }
}

/*
 * Rhino command that runs the shared farm simulator on a context restricted to the visible
 * buildings that are farms, with the document's shading breps as surroundings. Any error is
 * printed to the command line and reported as a failure.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Rhino.Commands;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.Bia.Rhino.Extensions;
using Umi.Bia.Extensions;

namespace Umi.Bia.Rhino.RhinoCommands
{
    [Guid("E38C9DB1-0955-4706-BD2A-F0D36778190E")]
    public class UmiSimulateFarms : UmiCommand
    {
        public override string EnglishName => "UmiSimulateFarms";

        public override Result Run(global::Rhino.RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                // The farm filter is applied to visible buildings only, so hidden farms are left
                // out of the simulation.
                FarmSimulator.Instance.Simulate(
                    context.WithOnlyBuildings(context.Buildings.Visible.Where(b => b.IsFarm()).ToArray()),
                    doc.ShadingBreps(),
                    new CancellationToken());
                return Result.Success;
            }
            catch (Exception ex)
            {
                global::Rhino.RhinoApp.WriteLine("Harvest error: " + ex.Message);
                return Result.Failure;
            }
        }
    }
}

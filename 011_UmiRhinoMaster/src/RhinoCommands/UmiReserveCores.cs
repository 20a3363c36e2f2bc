/*
 * Prompts for how many processor cores to keep free during simulation, starting from the current
 * reserved count, and stores the answer in the global parallelism settings. A cancelled or failed
 * prompt returns its result and changes nothing.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Umi.RhinoServices.Parallelism;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("ecc578b8-6a83-4206-84cd-530a398059fd")]
    public class UmiReserveCores : Command
    {
        public override string EnglishName => nameof(UmiReserveCores);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var coreCount = ParallelismSettings.Current.ReservedCoreCount;
            var res = RhinoGet.GetInteger("Enter number of cores to reserve", false, ref coreCount);
            if (res != Result.Success)
                return res;

            // A count at or above the processor count is still stored, only with a warning; for
            // example, 8 on an 8-core machine warns that parallelization will be disabled.
            if (coreCount >= Environment.ProcessorCount)
            {
                RhinoApp.WriteLine("You have requested to reserve {0} cores during simulation, but only {1} are available. Simulation parallelization will be disabled.",
                    coreCount, Environment.ProcessorCount);
            }
            ParallelismSettings.Current.ReservedCoreCount = coreCount;

            return Result.Success;
        }
    }
}

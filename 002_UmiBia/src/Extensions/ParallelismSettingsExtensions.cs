/*
 * Returns the processor count minus reserved cores, but at least 1: eight processors with ten
 * reserved yields 1.
 */
using System;
using Umi.RhinoServices.Parallelism;

namespace Umi.Bia.Extensions
{
    public static class ParallelismSettingsExtensions
    {
        public static int AvailableCores(this ParallelismSettings settings)
        {
            var availableCores = Environment.ProcessorCount - settings.ReservedCoreCount;
            return availableCores >= 1 ? availableCores : 1;
        }
    }
}

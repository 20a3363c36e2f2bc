/*
 * Holds a shared count of reserved processor cores and derives how many remain, never reporting
 * fewer than one.
 */
using System;

namespace Umi.RhinoServices.Parallelism
{
  public class ParallelismSettings
  {
    public static ParallelismSettings Current { get; } = new ParallelismSettings();

    public int AvailableCores => Math.Max(Environment.ProcessorCount - ReservedCoreCount, 1);

    public int ReservedCoreCount { get; internal set; }
  }
}

/*
 * The values are flags and combine: Running | Pausable is 6, and Unknown is 0.
 */
using System;

namespace Umi.RhinoServices.Energy.SimulationControlInterface
{
    [Flags]
    internal enum RunStatus
    {
        Unknown = 0,
        NotRunning = 1,
        Running = 2,
        Pausable = 4,
        Paused = 8
    }
}

/*
 * Starts, completes, pauses and unpauses a simulation, each returning a bool. Pause controllers
 * connect and disconnect, and the unpause wait is cancellable.
 */
using System.Threading;

namespace Umi.RhinoServices.Energy
{
    internal interface ICheckpointManager
    {
        bool CompleteSimulation();

        void Connect(IPauseController pauseController);

        void Disconnect(IPauseController pauseController);

        bool Pause();

        bool StartSimulation();

        bool Unpause();

        void WaitForUnpause(CancellationToken ct);
    }
}

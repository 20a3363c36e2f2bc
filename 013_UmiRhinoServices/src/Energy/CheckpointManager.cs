/*
 * Gates a running simulation at checkpoints using a ManualResetEventSlim as the pause switch: set
 * means running, reset means paused, and WaitForUnpause blocks callers on it. StartSimulation and
 * CompleteSimulation bracket a run, and both clear any pause; Pause is ignored outside a run. An
 * optional connected pause controller sends pause requests in through its event and is told while
 * a waiter is actually blocked. CompleteSimulation disconnects that controller, so Connect must be
 * called again for the next run.
 */
using System;
using System.Threading;

#nullable enable
namespace Umi.RhinoServices.Energy
{
    internal class CheckpointManager : IDisposable, ICheckpointManager
    {
        /// <summary>
        /// Starts set, so a waiter passes straight through until Pause resets it.
        /// </summary>
        private readonly ManualResetEventSlim resetEvent = new(initialState: true);

        private IPauseController? connectedPauseController;
        private bool isSimulationInProgress;

        public static CheckpointManager Instance { get; } = new CheckpointManager();

        public bool CompleteSimulation()
        {
            // Returns true only when a run was in progress, so a repeated call returns false.
            var wasCompleted = isSimulationInProgress;
            isSimulationInProgress = false;
            Unpause();

            if (connectedPauseController is not null)
            {
                Disconnect(connectedPauseController);
            }

            return wasCompleted;
        }

        public void Connect(IPauseController pauseController)
        {
            // Only one controller can be connected at a time; a second Connect without a
            // Disconnect throws.
            if (connectedPauseController != null)
            {
                throw new InvalidOperationException("A pause controller is already connected");
            }

            connectedPauseController = pauseController;
            pauseController.PauseRequestStatusChanged += OnPauseRequestStatusChanged;
        }

        public void Disconnect(IPauseController pauseController)
        {
            // Disconnecting a controller that is not the connected one does nothing.
            if (pauseController == connectedPauseController)
            {
                pauseController.PauseRequestStatusChanged -= OnPauseRequestStatusChanged;
                connectedPauseController = null;
            }
        }

        public void Dispose() => resetEvent.Dispose();

        public bool Pause()
        {
            if (!isSimulationInProgress)
            {
                return false;
            }

            // IsSet is read before the reset, so the result is true when the run was not paused
            // before this call and false when it already was.
            var wasAlreadyPaused = resetEvent.IsSet;

            resetEvent.Reset();

            return wasAlreadyPaused;
        }

        public bool StartSimulation()
        {
            // Returns true only when no run was already in progress.
            var wasCompleted = isSimulationInProgress;

            Unpause();
            isSimulationInProgress = true;

            return !wasCompleted;
        }

        public bool Unpause()
        {
            // Returns true only when this call lifted an active pause.
            var wasAlreadyUnpaused = resetEvent.IsSet;

            resetEvent.Set();

            return !wasAlreadyUnpaused;
        }

        public void WaitForUnpause(CancellationToken ct)
        {
            if(connectedPauseController != null)
            {
                connectedPauseController.SetIsPaused(true);
            }

            // Blocks until Unpause, StartSimulation or CompleteSimulation sets the event;
            // cancelling the token ends the wait with an OperationCanceledException.
            resetEvent.Wait(ct);

            if (connectedPauseController != null)
            {
                connectedPauseController.SetIsPaused(false);
            }
        }

        private void OnPauseRequestStatusChanged(object? sender, bool newPauseRequestStatus)
        {
            if (newPauseRequestStatus)
            {
                Pause();
            }
            else
            {
                Unpause();
            }
        }
    }
}

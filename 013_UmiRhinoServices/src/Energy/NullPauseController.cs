/*
 * Pause controller for runs that cannot be paused: it always reports that no pause was requested,
 * ignores every state change and never raises its event.
 */
using System;

namespace Umi.RhinoServices.Energy
{
    internal class NullPauseController : IPauseController
    {
        public bool IsPauseNotRequested => true;

        public event EventHandler<bool> PauseRequestStatusChanged;

        public void SetIsPausable(bool isPausable)
        {
            // Intentionally do nothing
        }

        public void SetIsPaused(bool isPaused)
        {
            // Intentionally do nothing
        }

        public void SetIsRunning(bool isRunning)
        {
            // Intentionally do nothing
        }
    }
}

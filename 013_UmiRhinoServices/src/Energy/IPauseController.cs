/*
 * Reports whether a pause is requested and raises an event when that changes. It receives running,
 * pausable and paused state through setters.
 */
using System;

namespace Umi.RhinoServices.Energy
{
    internal interface IPauseController
    {
        event EventHandler<bool> PauseRequestStatusChanged;

        bool IsPauseNotRequested { get; }

        void SetIsPausable(bool isPausable);

        void SetIsPaused(bool isPaused);

        void SetIsRunning(bool isRunning);
    }
}

/*
 * Reports progress as ticks toward a settable maximum, plus status text, an indeterminate mode and
 * a reset.
 */
using System;

namespace Umi.RhinoServices.Progress
{
    public interface IProgressReporter
    {
        IProgress<int> IProgress { get; }

        bool IsProgressIndeterminate { get; set; }

        IProgress<string> Status { get; }

        void Advance(int ticks);

        void Reset();

        void SetMaxTicks(int maxTicks);
    }
}

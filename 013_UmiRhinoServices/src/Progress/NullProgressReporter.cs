/*
 * A progress reporter that does nothing: every method ignores its input, IsProgressIndeterminate
 * always reads false, and each progress property returns a fresh Progress instance with no handler
 * attached.
 */
using System;

namespace Umi.RhinoServices.Progress
{
    public class NullProgressReporter : IProgressReporterCloseable
    {
        public IProgress<int> IProgress => new Progress<int>();

        public bool IsProgressIndeterminate { get => false; set { } }

        public IProgress<string> Status => new Progress<string>();

        public void Advance(int ticks)
        {
        }

        public void CloseWindow()
        {
        }

        public void Reset()
        {
        }

        public void SetMaxTicks(int maxTicks)
        {
        }
    }
}

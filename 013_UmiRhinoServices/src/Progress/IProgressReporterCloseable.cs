/*
 * A progress reporter whose window can also be closed.
 */
namespace Umi.RhinoServices.Progress
{
    internal interface IProgressReporterCloseable : IProgressReporter
    {
        void CloseWindow();
    }
}

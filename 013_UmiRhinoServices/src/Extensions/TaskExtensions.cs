using System.Threading.Tasks;

namespace Umi.RhinoServices.Extensions
{
    /// <summary>
    /// Forget does nothing to the task; an exception it raises is still not observed.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Simple way to ignore an async method in a fire-and-forget scenario
        /// The static analysis tools in VS 17.x report on unused results from some of these calls
        /// (5/28/23), and this seems to be the most recommended way to suppress them.
        /// Note that, the way you write your async methods can still be a factor in unobserved exceptions,
        /// even when using this
        /// </summary>
        public static void Forget(this Task task) { }
    }
}

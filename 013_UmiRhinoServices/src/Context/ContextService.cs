/*
 * Reads and writes the process-wide UmiContext.Current, holding no state of its own.
 */
namespace Umi.RhinoServices.Context
{
    internal class ContextService : IContextService
    {
        public UmiContext Context {
            get {
                return UmiContext.Current;
            }
            set {
                UmiContext.Current = value;
            }
        }
    }
}

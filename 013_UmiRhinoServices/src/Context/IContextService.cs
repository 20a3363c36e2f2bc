/*
 * Holds the current UmiContext, which callers can read and replace.
 */
namespace Umi.RhinoServices.Context
{
    public interface IContextService
    {
        UmiContext Context { get; set; }
    }
}

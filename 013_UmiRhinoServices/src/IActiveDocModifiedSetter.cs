/*
 * A single-method interface that marks the active document as modified.
 */
namespace Umi.RhinoServices
{
    public interface IActiveDocModifiedSetter
    {
        void SetActiveDocModified();
    }
}

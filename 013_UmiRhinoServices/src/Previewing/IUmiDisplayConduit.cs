/*
 * Has the same enable switch as IRhinoDisplayConduit, under a separate interface type.
 */
namespace Umi.RhinoServices.Previewing
{
    public interface IUmiDisplayConduit
    {
        bool IsEnabled { get; set; }
    }
}

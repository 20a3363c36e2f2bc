/*
 * A display conduit that can be switched on or off.
 */
namespace Umi.RhinoServices.Previewing
{
    public interface IRhinoDisplayConduit
    {
        bool IsEnabled { get; set; }
    }
}

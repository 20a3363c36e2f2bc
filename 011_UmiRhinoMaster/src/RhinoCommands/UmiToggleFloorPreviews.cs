/*
 * Toggles floor line previews in the preview conduit dispatcher and then refreshes all previews so
 * the change shows at once. The static Run takes both services as arguments so other code can
 * toggle without going through the command; the command itself takes them from the service
 * container.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.GeometryPreviewing;
using Umi.RhinoMaster.Services;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("A3C5CD5C-B1E1-4869-A049-1ECF6B6A5678")]
    public class UmiToggleFloorPreviews : Command
    {
        public override string EnglishName => nameof(UmiToggleFloorPreviews);

        public static void Run(PreviewConduitDispatcher previewConduitDispatcher, PreviewRefresher previewCoordinator)
        {
            // The flag is flipped rather than set, so each run reverses the previous state.
            previewConduitDispatcher.IsFloorLinePreviewingEnabled = !previewConduitDispatcher.IsFloorLinePreviewingEnabled;
            previewCoordinator.RefreshAllPreviews();
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Run(ServiceContainer.SafeInstance.PreviewConduitDispatcher, ServiceContainer.SafeInstance.PreviewRefresher);
            return Result.Success;
        }
    }
}

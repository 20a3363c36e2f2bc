/*
 * Toggles window previews in the preview conduit dispatcher and then refreshes all previews so the
 * change shows at once. The static Run takes both services as arguments so other code can toggle
 * without going through the command; the command itself takes them from the service container.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.GeometryPreviewing;
using Umi.RhinoMaster.Services;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("3BC6DF6D-20B9-4619-83A5-60FDF19F678E")]
    public class UmiToggleWindowPreviews : Command
    {
        public override string EnglishName => nameof(UmiToggleWindowPreviews);

        public static void Run(PreviewConduitDispatcher previewConduitDispatcher, PreviewRefresher previewCoordinator)
        {
            // The flag is flipped rather than set, so each run reverses the previous state.
            previewConduitDispatcher.IsWindowPreviewingEnabled = !previewConduitDispatcher.IsWindowPreviewingEnabled;
            previewCoordinator.RefreshAllPreviews();
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Run(ServiceContainer.SafeInstance.PreviewConduitDispatcher, ServiceContainer.SafeInstance.PreviewRefresher);
            return Result.Success;
        }
    }
}

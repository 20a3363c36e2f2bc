/*
 * Starts the shared building preview event consumer so that queued preview events begin to be
 * processed, and always reports success.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.Services;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("F3959771-FBF9-404A-8C37-EF11D59B7F7A")]
    public class UmiStartGeometryPreviewThread : Command
    {
        public override string EnglishName => nameof(UmiStartGeometryPreviewThread);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ServiceContainer.SafeInstance.BuildingPreviewEventConsumer.StartConsuming();
            return Result.Success;
        }
    }
}

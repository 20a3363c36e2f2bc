/*
 * Stops the shared building preview event consumer and flushes its queue, as the counterpart of
 * the start command, and always reports success.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.Services;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("1F0E5DA8-DF97-45C2-A050-4E57791683BF")]
    public class UmiStopGeometryPreviewThread : Command
    {
        public override string EnglishName => nameof(UmiStopGeometryPreviewThread);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ServiceContainer.SafeInstance.BuildingPreviewEventConsumer.StopConsumingAndFlushQueue();
            return Result.Success;
        }
    }
}

/*
 * Resumes a paused checkpointed energy simulation by calling Unpause on the shared checkpoint
 * manager; it uses none of its arguments and always reports success.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("4e1e8cd0-f6b9-4fdf-8076-434170552d70")]
    public class UmiUnpauseCheckpointedEnergySimulation : UmiCommand
    {
        public override string EnglishName => nameof(UmiUnpauseCheckpointedEnergySimulation);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            CheckpointManager.Instance.Unpause();
            return Result.Success;
        }
    }
}

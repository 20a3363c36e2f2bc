/*
 * Pauses the checkpointed energy simulation through the shared CheckpointManager instance.
 */
using System;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices;
using Umi.RhinoServices.Energy;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("9dd0ac41-8b4c-4c93-b5fd-d76eba23cf38")]
    public class UmiPauseCheckpointedEnergySimulation : UmiCommand
    {
        public override string EnglishName
        {
            get
            {
                return "UmiPauseCheckpointedEnergySimulation";
            }
        }

        public override Result Run(RhinoDoc doc, global::Umi.RhinoServices.Context.UmiContext context, Rhino.Commands.RunMode mode)
        {
            // Success is returned whatever state the manager was in; the document, context and
            // mode are not used.
            CheckpointManager.Instance.Pause();

            return Result.Success;
        }
    }
}

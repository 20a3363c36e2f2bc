/*
 * Prompts for the largest number of buildings in one checkpointed energy simulation batch,
 * starting from the current project value, and stores the answer in the project settings. A
 * cancelled prompt leaves the setting unchanged. Unlike the ground temperature command, it does
 * not mark the document modified.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("9a011821-b96c-4e44-b6ae-4213eaf2488a")]
    public class UmiSetCheckpointedBuildingGroupSize : UmiCommand
    {
        public override string EnglishName => nameof(UmiSetCheckpointedBuildingGroupSize);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            int value = context.ProjectSettings.MaxEnergySimulationBatchSize;
            var res = RhinoGet.GetInteger("Set max checkpointed building group size", false, ref value);
            if (res != Result.Success)
                return res;

            context.ProjectSettings.MaxEnergySimulationBatchSize = value;
            return Result.Success;
        }
    }
}

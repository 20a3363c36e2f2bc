/*
 * Rhino command that flips the project setting for saving IDF models in the UMI bundle and echoes
 * the new value. It then updates the shoebox path and saves the shoebox weights.
 */
using Rhino;
using Rhino.Commands;
using System.Runtime.InteropServices;
using Umi.Energy.ShoeboxWeights;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.Energy.RhinoCommands {
    [Guid("E165A25A-30A8-41EC-B304-7519C894B83F")]
    public class UmiToggleSaveIdfModelsInBundle : UmiCommand {
        public override string EnglishName => "UmiToggleSaveIdfModelsInBundle";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode) {
            context.ProjectSettings.SaveIdfModelsInUmiBundle = !context.ProjectSettings.SaveIdfModelsInUmiBundle;
            RhinoApp.WriteLine($"Saving IDF files to UMI Bundle set to {context.ProjectSettings.SaveIdfModelsInUmiBundle}");

            // Both calls run after the toggle, so they see the new setting value.
            ShoeboxWeightMaster.SetShoeboxPath(context);
            ShoeboxWeightMaster.SaveShoeboxWeights(context);
            
            return Result.Success;
        }
    }
}

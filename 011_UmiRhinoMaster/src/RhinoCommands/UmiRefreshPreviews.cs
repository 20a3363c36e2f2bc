/*
 * Asks the shared preview refresher to redraw every building preview and always reports success,
 * using none of the document, context or mode it receives.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("14d4be65-fa6d-48a5-881b-6fa7ed624c09")]
    public class UmiRefreshPreviews : UmiCommand
    {
        public override string EnglishName => nameof(UmiRefreshPreviews);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            ServiceContainer.SafeInstance.PreviewRefresher.RefreshAllPreviews();
            return Result.Success;
        }
    }
}

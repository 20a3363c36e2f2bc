/*
 * Selects every visible building whose geometry is not a solid brep, so buildings with invalid
 * geometry can be found in the document. Errors are printed to the command line and return
 * Failure.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("74E09EE6-1C86-4205-8BC4-C9D6454FF96B")]
    public class UmiSelectBuildingsWithInvalidGeometry: UmiCommand
    {
        public override string EnglishName => nameof(UmiSelectBuildingsWithInvalidGeometry);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                // The query is lazy and is only evaluated when the document selects the ids, which
                // still happens inside the try block.
                var invalidBuildingIds = context.Buildings.Visible
                    .Where(b => !b.Geometry.IsSolidBrep())
                    .Select(b => b.Id);

                doc.Objects.Select(invalidBuildingIds);
                return Result.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("UMI internal error: " + ex.Message);
                return Result.Failure;
            }
        }
    }
}

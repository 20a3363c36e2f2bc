/*
 * Clears the template name from buildings whose named template does not resolve in the current
 * library, then reports how many settings entries were changed.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("BE6ACEB1-DAA2-465B-BF0F-E0A5A4AEB6EC")]
    public class UmiPurgeDanglingTemplateAssignments : UmiCommand
    {
        public override string EnglishName
        {
            get
            {
                return "UmiPurgeDanglingTemplateAssignments";
            }
        }

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            // A building is dangling when it names a template but its Template is null, and
            // dangling buildings without a settings entry are skipped. ToArray materializes the
            // list before the loop, so clearing names cannot affect the query while it is being
            // enumerated.
            var settingsToUpdate = context.Buildings.All
                .Where(b => b.TemplateName != null && b.Template == null)
                .Select(b => context.BuildingSettings.TryGet(b.Id))
                .Where(settings => settings != null)
                .Select(s => s)
                .ToArray();

            foreach(var s in settingsToUpdate)
            {
                s.TemplateName = null;
            }

            // The count covers only the entries that were cleared, so buildings skipped for
            // lacking settings are not included.
            RhinoApp.WriteLine($"UMI: {settingsToUpdate.Length} dangling reference(s) purged");

            return Result.Success;
        }
    }
}

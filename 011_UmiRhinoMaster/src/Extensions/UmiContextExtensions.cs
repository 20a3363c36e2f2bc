/*
 * Warns the user when buildings name a template that the loaded library cannot supply.
 */
using System.Linq;
using System.Windows;
using Rhino;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.Extensions
{
    public static class UmiContextExtensions
    {
        public static void NotifyUserOfDanglingTemplateAssignments(this UmiContext context, bool showResultDialog)
        {
            // Only buildings that have a template name and no resolved template are counted.
            // Buildings with no name at all are not counted.
            int count = context.Buildings.All
                .Count(b => b.TemplateName is not null && b.Template is null);
            // With no mismatches, nothing is written or shown.
            if (count == 0)
            {
                return;
            }
            string msg = $"{count} object(s) have template names that do not refer to any template in the " +
                $"loaded template library. This can cause simulation errors. Either correct mismatches by renaming " +
                $"templates in the current library, load a new library, or re-assign the templates of the affected buildings.";

            // The message always goes to the command line; the dialog is shown only when
            // requested.
            RhinoApp.WriteLine(msg);
            if (showResultDialog)
            {
                MessageBox.Show(
                    msg,
                    "Bad template references",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }
    }
}

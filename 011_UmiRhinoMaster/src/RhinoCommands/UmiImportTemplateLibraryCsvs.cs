/*
 * Builds a template library from a folder of CSV files and makes it the document's active library.
 * LibraryImporter reads the folder and returns a result carrying an error, or the library with
 * warnings. Errors are rethrown into the catch blocks, while warnings and per-collection counts
 * are printed to the command line. The library is also serialized to JSON and stashed as a
 * temporary file, and that path is registered with the library in the context.
 */
using System;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.Extensions;
using Umi.RhinoMaster.TemplateLibraryCsv.Import;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("6C416A4A-3590-45A2-A456-2BF0C8F92533")]
    public class UmiImportTemplateLibraryCsvs : UmiCommand
    {
        public override string EnglishName
        {
            get
            {
                return "UmiImportTemplateLibraryCsvs";
            }
        }

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            // Scripted runs are rejected because the folder can only be picked through a dialog.
            if (mode == RunMode.Scripted)
            {
                RhinoApp.WriteLine("UMI error: Template library import is not currently supported in a scripted context.");
                return Result.Failure;
            }

            try
            {
                var directory = this.GetDirectoryInteractive();

                if (directory == null)
                {
                    return Result.Cancel;
                }

                var importer = new LibraryImporter(directory);
                var importResult = importer.Import();

                // Rethrowing sends import errors through the same catch blocks as exceptions
                // raised while reading, so a missing CSV field still gets the row-aware message.
                if (importResult.Error != null)
                {
                    throw importResult.Error;
                }

                // Warnings are printed but do not stop the import.
                foreach (var warning in importResult.Warnings)
                {
                    RhinoApp.WriteLine("UMI CSV library import warning: " + warning);
                }

                // SetTemplateLibrary needs a path as well as the library. Stashing the JSON gives
                // the CSV-built library a file path, and that is the file the scripted template
                // export copies.
                var importedLibraryPath = context.StashTempText("template-library-csv.json", importResult.Library.ToJson());
                context.SetTemplateLibrary(importedLibraryPath, importResult.Library);
                doc.Modified = true;
                // Scripted runs have already returned above, so this argument is always true here
                // and the dangling-assignment result is shown in a dialog.
                context.NotifyUserOfDanglingTemplateAssignments(showResultDialog: mode == RunMode.Interactive);

                RhinoApp.WriteLine("UMI CSV library import complete:");
                // One summary line is printed per collection, using counts taken from the imported
                // library object.
                RhinoApp.WriteLine($"Loaded {importResult.Library.BuildingTemplates.Count} template(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.OpaqueMaterials.Count} opaque material(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.OpaqueConstructions.Count} opaque construction(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.GlazingMaterials.Count} glazing material(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.GasMaterials.Count} gas material(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.WindowConstructions.Count} window construction(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.StructureDefinitions.Count} structure definition(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.Zones.Count} zone definition(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.DomesticHotWaterSettings.Count} domestic hot water definition(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.VentilationSettings.Count} zone ventilation definition(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.WindowSettings.Count} zone window definition(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.ZoneConditionings.Count} zone condition definition(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.ZoneLoads.Count} zone load definition(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.ZoneConstructionSets.Count} zone construction set(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.DaySchedules.Count} day schedule(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.WeekSchedules.Count} week schedule(s)");
                RhinoApp.WriteLine($"Loaded {importResult.Library.YearSchedules.Count} year schdule(s)");

                return Result.Success;
            }
            catch (CsvHelper.MissingFieldException ex)
            {
                // This catch is listed before the general one because it is more specific. It adds
                // the raw CSV record being read, trimmed of surrounding whitespace and line
                // ending, so the user can find the row with the missing field.
                var exceptionMessage = ex.Message + " (while reading row " + ex.ReadingContext.RawRecord.Trim() + ")";

                RhinoApp.WriteLine("UMI CSV library import error: " + exceptionMessage);

                return Result.Failure;
            }
            catch (System.Exception ex)
            {
                // The inner exception's message is preferred when one is present; otherwise the
                // outer message is used.
                var exceptionMessage = ex.InnerException?.Message ?? ex.Message;

                RhinoApp.WriteLine("UMI CSV library import error: " + exceptionMessage);

                return Result.Failure;
            }
        }

        /// <summary>
        /// Returns the selected folder path when the user clicks OK, and null otherwise; the dialog
        /// is disposed on return.
        /// </summary>
        private string GetDirectoryInteractive()
        {
            using var dialog = new System.Windows.Forms.FolderBrowserDialog();

            var result = dialog.ShowDialog();

            return result == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
        }
    }
}

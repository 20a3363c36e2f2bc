/*
 * Writes the loaded template library out as CSV files in a folder the user chooses, using
 * LibraryExporter. Only interactive runs are supported because the folder comes from a dialog.
 * Results and errors go to the Rhino command line.
 */
using System;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.TemplateLibraryCsv.Export;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("A2298252-F0DA-4081-9551-58B68E85BCA8")]
    public class UmiExportTemplateLibraryCsvs : UmiCommand
    {
        public override string EnglishName
        {
            get
            {
                return "UmiExportTemplateLibraryCsvs";
            }
        }

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            // The folder dialog cannot be scripted, so a scripted run stops here.
            if (mode == RunMode.Scripted)
            {
                RhinoApp.WriteLine("UMI error: Template library export is not currently supported in a scripted context.");
                return Result.Failure;
            }

            try
            {
                // Throwing here sends the missing-library case through the same command-line error
                // message as export failures.
                if (context.TemplateLibrary == null)
                {
                    throw new System.Exception("No template library is currently loaded");
                }

                var directory = this.GetDirectoryInteractive();

                // A null directory means the folder dialog was closed without OK.
                if (directory == null)
                {
                    return Result.Cancel;
                }

                var exporter = new LibraryExporter();
                exporter.Export(context.TemplateLibrary, directory);

                RhinoApp.WriteLine("UMI template library CSVs exported to " + directory);

                return Result.Success;
            }
            catch (System.Exception ex)
            {
                // The inner exception's message is preferred when one is present, as when the
                // exporter wraps a lower-level error; otherwise the outer message is used.
                var exceptionMessage = ex.InnerException?.Message ?? ex.Message;

                RhinoApp.WriteLine("UMI template library CSV export error: " + exceptionMessage);

                return Result.Failure;
            }
        }

        /// <summary>
        /// Returns the selected folder path, or null when the user cancels. The using declaration
        /// disposes the dialog when the method returns.
        /// </summary>
        private string GetDirectoryInteractive()
        {
            using var dialog = new System.Windows.Forms.FolderBrowserDialog();

            var result = dialog.ShowDialog();

            return result == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
        }
    }
}

/*
 * Exports the loaded template library to a file the user picks. Interactive runs serialize the
 * in-memory library with ToJson and write it to the path chosen in a save dialog. Scripted runs
 * ask for a path on the command line and copy the file at TemplateLibraryPath. Errors appear in a
 * message box when interactive and on the command line when scripted.
 */
using System;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Umi.RhinoMaster.ViewModels;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("9268cb1d-b7e0-4917-bbdf-d3a9b5db57ce")]
    public class UmiExportTemplateLibrary : UmiCommand
    {
        public override string EnglishName
        {
            get
            {
                return "UmiExportTemplateLibrary";
            }
        }

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            // Scripted runs cannot show the save dialog, so they take the destination as typed
            // text instead.
            if (mode == RunMode.Scripted)
            {
                return this.RunCommandScripted(context);
            }

            return this.RunCommandInteractive(context);
        }

        private Result RunCommandInteractive(UmiContext context)
        {
            try
            {
                // This is thrown rather than returned so the catch block reports it in the same
                // error box as a failed write.
                if (context.TemplateLibrary == null)
                {
                    throw new System.Exception("No template library is currently loaded");
                }

                var dialog = new SaveFileDialog
                {
                    Title = "Specify library destination",
                    Filter = "UMI template library (*.json)|*.json",
                };

                var result = dialog.ShowDialog();

                // ShowDialog returns a nullable bool, so null and false both count as a cancel.
                if (result is not true)
                {
                    return Result.Cancel;
                }

                // This writes the library's current in-memory state as JSON, and any existing file
                // at the chosen path is overwritten.
                System.IO.File.WriteAllText(dialog.FileName, context.TemplateLibrary.ToJson());

                return Result.Success;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(
                    "Error exporting template library: " + ex.Message,
                    "Error exporting library",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return Result.Failure;
            }
        }

        private Result RunCommandScripted(UmiContext context)
        {
            try
            {
                // This checks the source path rather than the library object, because this branch
                // copies the file on disk.
                if (context.TemplateLibraryPath == null)
                {
                    RhinoApp.WriteLine("UMI error: No template library is loaded!");
                    return Result.Failure;
                }

                var location = string.Empty;
                // The prompt starts empty, and the typed text becomes the destination path.
                Result result = RhinoGet.GetString("Specify output path:", false, ref location);

                if (result != Result.Success)
                {
                    return result;
                }

                // File.Copy without the overwrite flag throws if the destination already exists,
                // and the catch turns that into a Failure.
                System.IO.File.Copy(context.TemplateLibraryPath, location);

                return Result.Success;
            }
            catch (System.Exception ex)
            {
                RhinoApp.WriteLine("Error exporting template library: {0}", ex.Message);

                return Result.Failure;
            }
        }
    }
}

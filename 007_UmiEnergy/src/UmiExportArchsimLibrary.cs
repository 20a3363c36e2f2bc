/*
 * Rhino command that writes the open umi project's template library to an Archsim JSON file. It
 * needs a loaded project. It asks for a path with a save dialog when interactive or as a typed
 * string when scripted. It then converts the library through BasiliskInterop, verifies zone
 * constructions and writes the file. Any exception becomes a Failure result with a message.
 */
using Microsoft.Win32;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Umi.RhinoServices.Context;

namespace Umi.Energy
{
    /// <summary>
    /// Rhino identifies the command by this GUID.
    /// </summary>
    [Guid("2D29042E-934B-43DE-B59F-D3B3A201C69D")]
    public class UmiExportArchsimLibrary : Command
    {
        public override string EnglishName => "UmiExportArchsimLibrary";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                if (UmiContext.Current == null)
                {
                    // The message box appears only when interactive so scripts are never blocked;
                    // the command-line message is always written.
                    if (mode == RunMode.Interactive)
                    {
                        MessageBox.Show("Please load an umi project before exporting a template library.", "No umi project loaded", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    RhinoApp.WriteLine("Please load an umi project before exporting a template library.");

                    return Result.Nothing;
                }

                var outputpath = mode == RunMode.Interactive ? GetExportPathInteractive() : GetExportPathScripted();

                // A cancelled dialog or prompt gives null, which ends the command as Cancel with
                // nothing written.
                if (string.IsNullOrEmpty(outputpath))
                {
                    return Result.Cancel;
                }

                var datastore = BasiliskInterop.Conversion.Convert(UmiContext.Current.TemplateLibrary);

                // Runs before writing, so if verification throws, no file is created.
                BasiliskInterop.Conversion.VerifyZoneConstructions(datastore);

                // An existing file at the path is overwritten.
                File.WriteAllText(outputpath, datastore.toJSON());

                RhinoApp.WriteLine("Wrote Archsim JSON to " + outputpath);

                return Result.Success;
            }
            catch (Exception e)
            {
                if (mode == RunMode.Interactive)
                {
                    MessageBox.Show("Error exporting an Archsim library: " + e.Message, "Error exporting library", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                RhinoApp.WriteLine("Error exporting an Archsim library: " + e.Message);
                return Result.Failure;
            }
        }

        private static string GetExportPathInteractive()
        {
            var dialog = new SaveFileDialog
            {
                Title = "Choose location for exported library",
                Filter = "Archsim library files (*.json)|*.json"
            };

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only true counts as a chosen file.
            if (result != null && result.Value)
            {
                return dialog.FileName;
            }

            return null;
        }

        private static string GetExportPathScripted()
        {
            var s = new GetString();

            s.SetCommandPrompt("Enter path");
            // A literal string takes the whole input, spaces included. Any other result, such as a
            // cancel, gives null.
            if (s.GetLiteralString() != GetResult.String)
            {
                return null;
            }

            return s.StringResult();
        }
    }
}

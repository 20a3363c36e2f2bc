/*
 * Replaces the document's template library with one loaded from an XML or JSON file. Run chooses
 * the dialog branch or the typed-path branch by mode. Both branches skip reloading when the chosen
 * path equals the current TemplateLibraryPath, and otherwise hand the path to Load. Load parses
 * the file with TemplateLibraryLoader and installs it in the context only if parsing succeeds.
 * After that the document is marked modified and the user is told about buildings whose template
 * names no longer resolve.
 */
using System;
using System.Text;
using System.Windows;
using Basilisk.Core;
using Microsoft.Win32;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Umi.RhinoMaster.Extensions;
using Umi.RhinoMaster.ViewModels;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Templates;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("686dfa3e-6f24-4c0b-a05d-d7b56592e9a8")]
    public class UmiImportTemplateLibrary : UmiCommand
    {
        public override string EnglishName
        {
            get
            {
                return "UmiImportTemplateLibrary";
            }
        }

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            if (mode == RunMode.Scripted)
            {
                return this.RunCommandScripted(doc, context);
            }

            return this.RunCommandInteractive(doc, context);
        }

        private Result RunCommandInteractive(RhinoDoc doc, UmiContext context)
        {
            try
            {
                var dialog = new OpenFileDialog
                {
                    Title = "Select template library",
                    Filter = "UMI template libraries (*.xml, *.json)|*.xml;*.json",
                };

                var result = dialog.ShowDialog();

                if (result is not true)
                {
                    return Result.Cancel;
                }

                // Picking the already-loaded file returns Nothing without re-parsing or touching
                // the document. The check is an exact string comparison, so the same file reached
                // through a differently written path is loaded again.
                if (context.TemplateLibraryPath == dialog.FileName)
                {
                    return Result.Nothing;
                }

                // Load reports failure as false instead of throwing, so a parse error reaches the
                // generic message below rather than the catch block.
                if (this.Load(context, dialog.FileName))
                {
                    // This is set only after a successful load, so a failed import leaves the
                    // document's modified flag as it was.
                    doc.Modified = true;
                    // Reports buildings whose assigned template names are absent from the new
                    // library; interactive runs show the result in a dialog.
                    context.NotifyUserOfDanglingTemplateAssignments(showResultDialog: true);

                    return Result.Success;
                }
                
                RhinoApp.WriteLine("UMI error: Could not import the template library");
                
                MessageBox.Show(
                    "The template could not be imported due to an unknown error.",
                    "Import error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return Result.Failure;
            }
            catch (Exception ex)
            {
                // The catch handles exceptions from the dialog and from the steps after Load,
                // since Load catches its own exceptions.
                MessageBox.Show(
                    $"Error importing template library: {ex.Message}",
                    "Error importing library",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                
                return Result.Failure;
            }
        }

        private Result RunCommandScripted(RhinoDoc doc, UmiContext context)
        {
            try
            {
                var initialLocation = context.TemplateLibraryPath;
                // The current path is the default text for the prompt, so accepting the default
                // leads to the unchanged-path check and returns Nothing.
                var selectedLocation = initialLocation;
                Result result = RhinoGet.GetString("Enter template library location:", false, ref selectedLocation);

                if (result != Result.Success)
                {
                    return result;
                }

                if (selectedLocation == initialLocation)
                {
                    return Result.Nothing;
                }

                if (this.Load(context, selectedLocation))
                {
                    doc.Modified = true;
                    // Scripted runs report dangling assignments without a dialog, so the script is
                    // not halted by UI.
                    context.NotifyUserOfDanglingTemplateAssignments(showResultDialog: false);

                    return Result.Success;
                }

                RhinoApp.WriteLine("UMI error: Could not import the template library");
                return Result.Failure;
            }
            catch (System.Exception ex)
            {
                RhinoApp.WriteLine("UMI error: Could not import the template library ({0})", ex.Message);
                return Result.Failure;
            }
        }

        /// <summary>
        /// Returns true only after both parsing and SetTemplateLibrary have completed. Any
        /// exception from the loader yields false before the context is changed, and an exception
        /// from SetTemplateLibrary also yields false.
        /// </summary>
        private bool Load(UmiContext context, string newPath)
        {
            try
            {
                var loader = new TemplateLibraryLoader(null, null, null);
                var library = loader.Load(newPath);
                context.SetTemplateLibrary(newPath, library);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

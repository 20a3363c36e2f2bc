/*
 * Rhino command that copies the project's shoebox-weights.json to a location chosen by the user.
 * Interactive runs pick the location through a save dialog, and scripted runs take a typed path.
 * Both routes end in the same file copy. Any exception is printed to the Rhino command line and
 * reported as a failure instead of propagating.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.Windows.Forms;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.Energy.RhinoCommands
{
    public class UmiExportShoeboxWeights : UmiCommand
    {
        public override string EnglishName => "UmiExportShoeboxWeights";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                return mode == RunMode.Interactive
                    ? RunInteractive(context)
                    : RunScripted(context);
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine($"UMI export error: {e.Message}");
                return Result.Failure;
            }
        }

        private void Export(string path, UmiContext context)
        {
            // Overwrites any existing file at the target. A missing source file makes the copy
            // throw, and Run then reports failure.
            System.IO.File.Copy(context.AuxiliaryFiles.GetFullPath("shoebox-weights.json"), path, true);
        }

        private Result RunInteractive(UmiContext context)
        {
            // The suggested name is the source file name without its extension, and DefaultExt
            // adds .json back.
            using (SaveFileDialog dialog = new SaveFileDialog() {
                FileName = System.IO.Path.GetFileNameWithoutExtension(context.AuxiliaryFiles.GetFullPath("shoebox-weights.json")),
                DefaultExt = ".json",
                Title = "Choose export location",
                Filter = "*.json files|*.json"
            })
            {
                // Closing or cancelling the dialog returns Cancel and copies nothing.
                if (dialog.ShowDialog() != DialogResult.OK) return Result.Cancel;

                Export(dialog.FileName, context);

                return Result.Success;
            }
        }

        private Result RunScripted(UmiContext context)
        {
            string path = null;
            Result getStringResult = Rhino.Input.RhinoGet.GetString("Enter export path", false, ref path);

            // A cancelled or otherwise unsuccessful prompt result is passed back unchanged, so no
            // copy happens.
            if (getStringResult != Result.Success) return getStringResult;

            Export(path, context);

            return Result.Success;
        }
    }
}

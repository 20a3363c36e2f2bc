/*
 * Rhino command that saves the active foodprint held by VegetableManager as JSON. The file path
 * comes from a save dialog when run interactively, or is typed at a prompt when scripted. A blank
 * or missing path ends the command as cancelled. Any exception is printed to the command line and
 * reported as a failure.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.Bia.Rhino.RhinoCommands
{
    [Guid("9418472A-31B4-4C4B-9466-0F5DA26E9040")]
    public class UmiExportFoodprint : UmiCommand
    {
        public override string EnglishName => "UmiExportFoodprint";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                string path = mode == RunMode.Interactive ? GetPathInteractive() : GetPathScripted();
                // Both path getters return null when the user backs out, so null and
                // whitespace-only paths both end here.
                if (string.IsNullOrWhiteSpace(path))
                {
                    return Result.Cancel;
                }

                string json = VegetableManager.Instance.Foodprint.ToJson();
                // WriteAllText creates the file or overwrites an existing one.
                File.WriteAllText(path, json);

                return Result.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Harvest error: " + ex.Message);
                return Result.Failure;
            }
        }

        private string GetPathInteractive()
        {
            var dialog = new SaveFileDialog
            {
                Title = "Select foodprint location",
                DefaultExt = "fpr",
                Filter = "Foodprints|*.fpr"
            };
            bool? result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only true means the user confirmed a file
            // name.
            if (result != true)
            {
                return null;
            }

            return dialog.FileName;
        }

        private string GetPathScripted()
        {
            string path = null;
            // Any result other than Success, such as a cancelled prompt, yields null.
            if (RhinoGet.GetString("Enter foodprint path", false, ref path) != Result.Success)
            {
                return null;
            }

            return path;
        }
    }
}

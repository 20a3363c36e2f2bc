/*
 * Rhino command that reads a foodprint JSON file, picked through an open dialog when interactive
 * or typed when scripted. It parses the file, stores the result in the project context and makes
 * it the active foodprint in VegetableManager. Marking the document modified tells Rhino it has
 * unsaved changes. A blank path cancels, and any read, parse or store exception is printed and
 * returns failure.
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
using Umi.Bia.Extensions;

namespace Umi.Bia.Rhino.RhinoCommands
{
    [Guid("547037C6-9CF6-4CD5-BD72-517BD7C41021")]
    public class UmiImportFoodprint : UmiCommand
    {
        public override string EnglishName => "UmiImportFoodprint";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                string path = mode == RunMode.Interactive ? GetPathInteractive() : GetPathScripted();
                if (string.IsNullOrWhiteSpace(path))
                {
                    return Result.Cancel;
                }

                string json = File.ReadAllText(path);
                Foodprint foodprint = Foodprint.LoadFrom(json);
                // Storing comes before activation, so a failure in reading, parsing or storing
                // leaves the active foodprint unchanged. Plugin reloads the stored foodprint with
                // LoadFoodprint when a project opens.
                context.StoreFoodprint(foodprint);
                doc.Modified = true;

                VegetableManager.Instance.Foodprint = foodprint;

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
            var dialog = new OpenFileDialog
            {
                Title = "Select foodprint",
                DefaultExt = "fpr",
                Filter = "Foodprints|*.fpr"
            };
            // Only a true result means the user chose a file; false or null returns null and the
            // command cancels.
            bool? result = dialog.ShowDialog();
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

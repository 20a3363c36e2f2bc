/*
 * Rhino command that asks the user to pick visible buildings and an output folder, then writes one
 * IDF file per chosen building into that folder. The project's template library is converted once
 * into the archsim library form. Each building then gets a thermal model built from that library
 * and a scene mesh, and the model is written under the building's identifier.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ArchsimLib;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.Bia.Extensions;
using Umi.Energy.BasiliskInterop;

namespace Umi.Bia.Rhino.RhinoCommands
{
    [Guid("991C3686-A637-47E0-9D21-CB2D8FCCCD18")]
    public class UmiExportFarmIdf : UmiCommand
    {
        public override string EnglishName => "UmiExportFarmIdf";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            (Result result, IUmiBuilding[] buildings) = new BuildingGetter(null).GetBuildingsFromPromptedSelection(
                context.Buildings.Visible,
                "Select farms",
                false);
            // A cancelled or failed selection result is passed back unchanged.
            if (result != Result.Success)
            {
                return result;
            }

            string outputDirectory = GetOutputDirectoryInteractive();
            // The dialog's own result is not checked, so an empty path is what signals that no
            // folder was chosen.
            if (string.IsNullOrEmpty(outputDirectory))
            {
                return Result.Cancel;
            }

            // Use archsim library to build IDF
            Library library = Conversion.Convert(context.TemplateLibrary);
            foreach (var building in buildings)
            {
                // The scene is built from the document's shading breps together with only the
                // current building.
                Mesh mesh = context.Scene(doc.ShadingBreps(), new[] { building });
                string filePath = Path.Combine(outputDirectory, building.Identifier());
                var model = building.ThermalModel(library, mesh, null, null);
                // The file name is the identifier, for example "B12" gives "B12.idf" and "A.1" gives "A.1.idf".
                string idfPath = filePath + ".idf";
                model.WriteIdf(idfPath);
                RhinoApp.WriteLine("Wrote " + idfPath);
            }

            return Result.Success;
        }

        private string GetOutputDirectoryInteractive()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The return value is ignored; cancelling leaves SelectedPath at its default empty
            // string, which Run treats as a cancel.
            dialog.ShowDialog();
            return dialog.SelectedPath;
        }
    }
}

/*
 * Exports an Umi project to disk when the Save toggle is true. SolveInstance collects the document
 * path, weather file, template library, database and output path, builds an UmiProject from them
 * and calls Save on it. A missing document or output path stops with an error, while a missing
 * weather file, template library or database only adds a warning. Any exception from building or
 * saving is caught and shown as an error message.
 */
using System;

using Grasshopper.Kernel;

using Rhino;

using Umi.Core;

using UmiGH.Properties;

namespace UmiGH.Components
{
    public class ProjectWriterComponent : GH_Component
    {
        public ProjectWriterComponent()
          : base("Write UMI Project", "umiWrite", "Exports an UMI project to disk.", "Umi", "Database")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("DocPath", "Doc", "The Rhino document", GH_ParamAccess.item);
            pManager.AddTextParameter("Weather File", "Weather", "The project's weather file", GH_ParamAccess.item);
            pManager.AddTextParameter("TemplateLib", "Templates", "The project's template library path", GH_ParamAccess.item);
            pManager.AddGenericParameter("DataBase", "Db", "Umi SqlLite Date Base", GH_ParamAccess.item);
            pManager.AddTextParameter("OutputPath", "OutPath", "The output path", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Save", "Save", "Export the project", GH_ParamAccess.item, false);
            // Doc is optional because the active document's path is used when it is left empty.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool save = false;
            // Both sides of & are evaluated, but save keeps its false default when GetData fails,
            // so the result matches a short-circuit test.
            if (DA.GetData(5, ref save) & save)
            {
                string docPath = RhinoDoc.ActiveDoc == null ? null : RhinoDoc.ActiveDoc.Path;
                // GetData leaves docPath unchanged when Doc has no data, so the active document's
                // path stays as the fallback.
                DA.GetData(0, ref docPath);
                if (String.IsNullOrEmpty(docPath))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "No Rhino document is specified (do you need to save the active document?)");
                    return;
                }

                string weatherPath = null;
                if (!DA.GetData(1, ref weatherPath) || String.IsNullOrEmpty(weatherPath))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        "No weather file is specified");
                    // An empty string is turned into null, so the project receives null rather
                    // than an empty path.
                    weatherPath = null;
                }

                string templatesPath = null;
                if (!DA.GetData(2, ref templatesPath) || String.IsNullOrEmpty(templatesPath))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        "No template library is specified");
                    templatesPath = null;
                }

                DatabaseGoo dbGoo = null;
                if (!DA.GetData(3, ref dbGoo) || dbGoo == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        "No database is specified");
                }

                string outputPath = null;
                if (!DA.GetData(4, ref outputPath) || String.IsNullOrEmpty(outputPath))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No output path is specified");
                    return;
                }

                try
                {
                    // The project takes the database interface out of the wrapper, together with
                    // the three paths.
                    var project = new UmiProject
                    {
                        RhinoDocPath = docPath,
                        TemplateLibraryPath = templatesPath,
                        WeatherFilePath = weatherPath,
                        Database = dbGoo.Value.Interface,
                    };

                    project.Save(outputPath, null);
                }
                catch (Exception saveException)
                {
                    // A failed save becomes an error message on the component instead of an
                    // exception escaping the solve.
                    var msg = $"The project could not be saved: {saveException.Message}";
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return (Resources.Umi_Save);
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{225b2b77-ab80-4e58-9f3f-358952c458d1}"); }
        }
    }
}

/*
 * Reads an Umi project into Grasshopper outputs: document path, weather file, template library,
 * database and project settings. If the current Rhino document already has an Umi context, that
 * context is read. Otherwise the bundle at the given path is loaded into a fresh temporary
 * workspace. The constructor hooks Umi project events and Rhino document events so the component
 * recomputes when the open project or document changes. The Read toggle gates all output except
 * the document path, which is written alongside the warning when neither a context nor a path
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using Grasshopper.Kernel;

using Rhino;

using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;

using UmiGH.Properties;

namespace UmiGH.Components
{
    public class ProjectReaderComponent : GH_Component
    {
        #region private vars
        /// <summary>
        /// These hold the project loaded from a bundle and the temporary workspace it was unpacked
        /// into. The workspace is disposed and replaced on each bundle read.
        /// </summary>
        RhinoProject project;
        Workspace workspace;
        /// <summary>
        /// Document events set this flag and the next Rhino idle clears it, so a burst of open,
        /// save or close events leads to one recompute.
        /// </summary>
        bool docSwitchPending = false;
        #endregion

        #region Constructor and Event Handlers
        public ProjectReaderComponent()
          : base("Read UMI Project", "umiRead", "Load an UMI project from disk", "Umi", "Database")
        {
            // Opening or closing a project recomputes at once, since the current Umi context
            // changes with it.
            UmiEventSource.Instance.ProjectClosed += (s, e) => ExpireSolution(true);
            UmiEventSource.Instance.ProjectOpened += (s, e) => ExpireSolution(true);

            // Document events only mark a pending switch, and the idle handler below does the
            // recompute once Rhino is idle.
            RhinoDoc.CloseDocument += (s, e) => docSwitchPending = true;
            RhinoDoc.EndOpenDocument += (s, e) => docSwitchPending = true;
            RhinoDoc.EndSaveDocument += (s, e) => docSwitchPending = true;
            RhinoDoc.NewDocument += (s, e) => docSwitchPending = true;
            RhinoApp.Idle += (s, e) => 
            {
                if (docSwitchPending)
                    ExpireSolution(true);
                docSwitchPending = false;
            };
        }
        #endregion

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Bundle Path", "Path", "Provide an Umi bundle path if an external project should be loaded. Leave this input blank if the current Rhino document should be used", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Read", "Read", "Read", GH_ParamAccess.item, false);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Rhino Doc", "Doc", "The project's Rhino document", GH_ParamAccess.item);
            pManager.AddTextParameter("Weather File", "Weather", "The project's weather file", GH_ParamAccess.item);
            pManager.AddTextParameter("Template Library", "Templates", "The project's template library path", GH_ParamAccess.item);
            pManager.AddGenericParameter("Database", "Db", "The project database", GH_ParamAccess.item);
            pManager.AddTextParameter("Settings Keys", "Keys", "The project setting keys", GH_ParamAccess.list);
            pManager.AddGenericParameter("Settings Values", "Values", "The project setting values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string bundlePath = null;
            // The return value is ignored because an empty path is valid and means the current
            // document.
            DA.GetData(0, ref bundlePath);

            var doRead = false;
            if (!DA.GetData(1, ref doRead))
                return;

            // No UMI project is open in the current doc, and the FilePath input wasn't specified
            if (UmiContext.Current == null && String.IsNullOrEmpty(bundlePath)) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Current Rhino document is not a Umi Project. Make the current Rhino file an UMI project or provide a path to a \".umi\" file");
                // This check runs before the Read toggle, so the active document's path, or null
                // when there is no active document, is output even while Read is false.
                DA.SetData(0, RhinoDoc.ActiveDoc == null ? null : RhinoDoc.ActiveDoc.Path);
                return;
            }

            if (doRead == false)
                return;

            // An open context takes precedence over any bundle path, so a path given while the
            // current document is an Umi project is not read.
            var ctx = UmiContext.Current;

            if (ctx != null) {
                DA.SetData(0, RhinoDoc.ActiveDoc == null ? null : RhinoDoc.ActiveDoc.Path);
                DA.SetData(1, ctx.WeatherFilePath);
                DA.SetData(2, ctx.TemplateLibraryPath);

                var dbGoo = new DatabaseGoo(ctx.Database);
                DA.SetData(3, dbGoo);

                // Reflection turns each public property of the settings object into one key-value
                // pair. Dictionary keeps Keys and Values in matching order, so the two outputs
                // line up item by item.
                var settingsDict = ctx.ProjectSettings.GetType()
                    .GetProperties()
                    .ToDictionary(
                        prop => prop.Name,
                        prop => prop.GetValue(ctx.ProjectSettings)
                    );
                DA.SetDataList(4, settingsDict.Keys);
                DA.SetDataList(5, settingsDict.Values);
            }
            else
            {
                // Ensure any old context is unloaded - as the context resoulution would not prefer this.
                workspace?.Dispose();

                // Each bundle read unpacks into a new, randomly named temporary folder from
                // CreateWorkspacePath.
                workspace = new Workspace(new FileSystem(), CreateWorkspacePath());
                project = RhinoProject.Load(workspace.RootPath, bundlePath, out ICollection<string> warnings);

                foreach (var warn in warnings)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, warn);

                DA.SetData(0, project.RhinoDocPath);
                DA.SetData(1, project.WeatherFilePath);
                DA.SetData(2, project.TemplateLibraryPath);

                var dbGoo = new DatabaseGoo(project.Database);
                DA.SetData(3, dbGoo);

                var projSettings = GetSettings(project);
                var settingsDict = projSettings.GetType()
                    .GetProperties()
                    .ToDictionary(
                        prop => prop.Name,
                        prop => prop.GetValue(projSettings)
                    );
                DA.SetDataList(4, settingsDict.Keys);
                DA.SetDataList(5, settingsDict.Values);
            }

        }

        protected override Bitmap Icon
        {
            get
            {
                return (Resources.Umi_Open);
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{015c4b12-de5b-4e38-8c0c-6a4de3ef3d6f}"); }
        }


        private string CreateWorkspacePath()
        {
            // Example: if GetRandomFileName returns abcd1234.xyz, the folder is
            // umi.gh.abcd1234.xyz under the temp path.
            var randomPart = ".gh." + System.IO.Path.GetRandomFileName();
            var workspacePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "umi" + randomPart);

            return workspacePath;
        }

        private ProjectSettings GetSettings(RhinoProject project)
        {
            // SingleOrDefault yields null when no auxiliary file is named project-settings.json
            // and throws when more than one is.
            var settingsFilePath = project.AuxiliaryFiles.SingleOrDefault(aux => System.IO.Path.GetFileName(aux) == "project-settings.json");

            var warnings = new List<string>();
            var settings = ProjectSettings.FromFile(settingsFilePath, warnings);
            foreach (var warn in warnings)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, warn);

            return settings;
        }
    }
}

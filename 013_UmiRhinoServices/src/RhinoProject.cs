/*
 * Wraps an UmiProject, forwarding its database, paths and auxiliary file list, and adds a loaded
 * template Library and ProjectSettings on top. Load first extracts a bundle into the workspace
 * folder, then PopulateFrom reads that folder, loads the template library from the recorded path,
 * and pulls project-settings.json out of the auxiliary files into Settings. Problems with the
 * settings file become warnings instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Basilisk.Core;
using Newtonsoft.Json;
using Umi.Core;
using Umi.RhinoServices.Templates;
using Umi.RhinoServices;

namespace Umi.RhinoServices
{
    public class RhinoProject
    {
        /// <summary>
        /// All path, database and auxiliary-file state lives here; the properties below only
        /// forward to it.
        /// </summary>
        readonly UmiProject umiProject;

        internal static RhinoProject Load(string workspacePath, string bundlePath, out ICollection<string> warnings)
        {
            // Extraction has to come first so the files PopulateFrom reads are already in the
            // workspace.
            UmiProject.ExtractInto(workspacePath, bundlePath);
            var project = new RhinoProject();
            warnings = new List<string>();
            project.PopulateFrom(workspacePath, warnings);
            return project;
        }

        public Library TemplateLibrary { get; internal set; }
        public ProjectSettings Settings { get; set; } = new ProjectSettings();

        internal RhinoProject()
        {
            //Create an empty project by default
            this.umiProject = new UmiProject();
        }

        public IEnumerable<string> AuxiliaryFiles => umiProject.AuxiliaryFiles;
        public IUmiDatabaseInterface Database { set => umiProject.Database = value; get => umiProject.Database; }
        public string RhinoDocPath { set => umiProject.RhinoDocPath = value; get => umiProject.RhinoDocPath; }
        public string TemplateLibraryPath { set => umiProject.TemplateLibraryPath = value; get => umiProject.TemplateLibraryPath; }
        public string WeatherFilePath { set => umiProject.WeatherFilePath = value; get => umiProject.WeatherFilePath; }

        public void AddAuxiliaryFile(string path)
        {
            umiProject.AddAuxiliaryFile(path);
        }

        public void PopulateFrom(string workspacePath, ICollection<string> warnings)
        {
            umiProject.PopulateFrom(workspacePath, warnings);

            if (TemplateLibraryPath != null)
            {
                this.SetTemplateLibrary(TemplateLibraryPath);
            }

            // Reset before reading so that a failed read below leaves defaults rather than the
            // previous project's values.
            this.Settings = new ProjectSettings();
            // SingleOrDefault throws if two auxiliary files share this name; matching is on file
            // name only, so its folder does not matter.
            var settings = this.AuxiliaryFiles.SingleOrDefault(aux => Path.GetFileName(aux) == "project-settings.json");
            if (settings != null)
            {
                try
                {
                    string settingsText = File.ReadAllText(settings);
                    var jsonSerializerSettings = new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate };
                    this.Settings = JsonConvert.DeserializeObject<ProjectSettings>(settingsText, jsonSerializerSettings) ?? throw new Exception("the settings could not be deserialized");
                }
                catch (Exception ex)
                {
                    warnings.Add("The project settings could not be loaded and have been reset to default (" + ex.Message + ")");
                }
                // Runs whether or not parsing succeeded, so the settings file is not kept in the
                // auxiliary list, where it would be handled like any other auxiliary file.
                this.RemoveAuxiliaryFile(settings);
            }
        }


        public bool RemoveAuxiliaryFile(string pathOrFilename) => umiProject.RemoveAuxiliaryFile(pathOrFilename);

        /// <summary>
        /// A null path clears the library but leaves TemplateLibraryPath as it was. If loading
        /// throws, TemplateLibrary keeps its earlier value while the new path is still stored.
        /// </summary>
        internal void SetTemplateLibrary(string path)
        {
            if (path == null)
            {
                this.TemplateLibrary = null;
                return;
            }

            try
            {
                this.TemplateLibrary = new TemplateLibraryLoader(null, null, null).Load(path);
            }
            catch
            {
                // Ignore errors for now
            }
            this.TemplateLibraryPath = path;
        }
    }
}

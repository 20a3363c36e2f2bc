/*
 * Assembles a UmiContext for a Rhino document from project inputs, collecting problems as warning
 * strings instead of failing. It loads the template library, derives the weather file name from
 * its path, builds the module project settings manager and reports duplicate module requests, then
 * wires these into a new context with a fresh auxiliary file store and falsecolorer. The caller
 * receives the context and the warnings together in a ContextResolution.
 */
using Basilisk.Core;
using Rhino;
using System;
using System.Collections.Generic;
using Umi.Core;
using Umi.RhinoServices.AuxiliaryFiles;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Conversion;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Falsecoloring;
using Umi.RhinoServices.ModuleProjectSettings;
using Umi.RhinoServices.Templates;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;

namespace Umi.RhinoServices.Context
{
    internal class ContextResolver : IContextResolver
    {
        private readonly BuildingResolver buildingResolver;
        private readonly BuildingStore buildingStore;
        private readonly UmiEventSource eventSource;
        private readonly IFileSystem fileSystem;
        private readonly ProjectSettingsHandlerRegistrar projectSettingsHandlerRegistrar;
        private readonly IRhinoFacade rhino;
        private readonly IWorkspaceService workspaceService;

        public ContextResolver(
            IRhinoFacade rhino,
            IFileSystem fileSystem,
            BuildingStore buildingStore,
            BuildingResolver buildingResolver,
            IWorkspaceService workspaceService,
            UmiEventSource eventSource,
            ProjectSettingsHandlerRegistrar projectSettingsHandlerRegistrar
        ) {
            this.buildingResolver = buildingResolver;
            this.buildingStore = buildingStore;
            this.eventSource = eventSource;
            this.fileSystem = fileSystem;
            this.projectSettingsHandlerRegistrar = projectSettingsHandlerRegistrar;
            this.rhino = rhino;
            this.workspaceService = workspaceService;
        }

        public ContextResolution ResolveContext(
            RhinoDoc doc,
            string projectName,
            IUmiDatabaseInterface database,
            PathOrObject<ProjectSettings> projectSettings,
            string templateLibraryPath,
            string weatherFilePath,
            string auxFileDir
        ) {
            List<string> warnings = new List<string>();
            // A null path skips loading entirely and leaves the context without a library.
            if (templateLibraryPath == null) {
                warnings.Add("No template library was found");
            }

            string weatherFileName = null;
            if (weatherFilePath != null) {
                // Any parse failure becomes a warning and leaves the weather file name null, while
                // the path itself is still passed on.
                try {
                    weatherFileName = Helpers.ParseEpwName(weatherFilePath);
                }
                catch (Exception e) {
                    warnings.Add("Could not extract .epw name: " + e.Message);
                }
            }

            ProjectSettingsManager moduleProjectSettings = new ProjectSettingsManager(fileSystem, rhino, projectSettingsHandlerRegistrar.KnownHandlers, auxFileDir);
            // Each duplicate file name or settings type gets its own warning; the manager is still
            // used as it is.
            foreach (string duplicateFile in moduleProjectSettings.DuplicateFilenames) {
                warnings.Add($"Multiple modules requested to load settings from {duplicateFile}; these modules will not work correctly");
            }

            foreach (Type duplicateSettings in moduleProjectSettings.DuplicateSettingsTypes) {
                warnings.Add($"Multiple modules requested to load settings of type {duplicateSettings.AssemblyQualifiedName}; these modules will not work correctly");
            }

            // The library is null when no path was given, but an empty library when loading
            // failed.
            Library templateLibrary = templateLibraryPath == null ? null : GetTemplateLibrary(templateLibraryPath, warnings);

            // GetObject receives ProjectSettings.FromFile and the same warnings list, so problems
            // with the project settings can be reported alongside the others.
            UmiContext context = new UmiContext(
                buildingStore, buildingResolver,
                projectName, database,
                projectSettings.GetObject(ProjectSettings.FromFile, warnings), templateLibrary,
                templateLibraryPath, weatherFilePath, weatherFileName, new AuxiliaryFileStore(fileSystem, auxFileDir, rhino),
                rhino, workspaceService, eventSource, new Falsecolorer(rhino, doc),
                moduleProjectSettings
            );
            return new ContextResolution(context, warnings);
        }

        /// <summary>
        /// Any exception from loading becomes a warning carrying its message and an empty library
        /// is returned, so a broken library file does not stop context resolution.
        /// </summary>
        private Library GetTemplateLibrary(string path, ICollection<string> warnings) {
            TemplateLibraryLoader templateLibraryLoader = new TemplateLibraryLoader();
            try {
                return templateLibraryLoader.Load(path);
            }
            catch (Exception e) {
                warnings.Add(e.Message);
                return new Library();
            }
        }
    }
}

using Basilisk.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Umi.Core;
using Umi.RhinoServices.AuxiliaryFiles;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Falsecoloring;
using Umi.RhinoServices.ModuleProjectSettings;
using Umi.RhinoServices.ObjectSettings;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;

namespace Umi.RhinoServices.Context
{
    /// <summary>
    /// A UMI 'context', which contains all project-level data and project-level operations used by rest of UMI.
    /// </summary>
    public class UmiContext
    {
        /// <summary>
        /// The fields below are shared as they are by the With* copies, so a derived context uses
        /// the same caches, workspace and event source as the context it came from.
        /// </summary>
        private readonly IActiveDocModifiedSetter activeDocModifiedSetter;
        private readonly IWorkspace defaultProjectWorkspace;
        private readonly UmiEventSource eventSource;
        private readonly IFalsecolorer falsecolorer;
        private readonly ObjectSettingsCacheSet settingsCaches;
        private readonly IWorkspaceService workspaceService;

        /// <summary>
        /// The current active UMI context (needed as a singleton for Rhino processes)
        /// </summary>
        public static UmiContext Current { get; internal set; }

        internal UmiContext(
            BuildingStore buildingStore,
            IBuildingResolver buildingResolver,
            string projectName,
            IUmiDatabaseInterface database,
            ProjectSettings projectSettings,
            Library templateLibrary,
            string templateLibraryPath,
            string weatherFilePath,
            string weatherFileName,
            AuxiliaryFileStore auxFiles,
            IActiveDocModifiedSetter activeDocModifiedSetter,
            IWorkspaceService workspaceService,
            UmiEventSource eventSource,
            IFalsecolorer falsecolorer,
            ProjectSettingsManager moduleProjectSettings,
            ObjectSettingsCacheSet settingsCaches = null,
            IWorkspace defaultProjectWorkspace = null
        ) {
            this.activeDocModifiedSetter = activeDocModifiedSetter;
            // A project-lifetime workspace is created only when none is passed in; the With*
            // copies pass theirs in so stashed files stay in one folder.
            this.defaultProjectWorkspace = defaultProjectWorkspace ?? workspaceService.CreateNew(WorkspaceLifetime.Project);
            this.eventSource = eventSource;
            this.falsecolorer = falsecolorer;
            this.settingsCaches = settingsCaches ?? new ObjectSettingsCacheSet(database, buildingStore);
            this.workspaceService = workspaceService;

            AuxiliaryFileStore = auxFiles;
            Buildings = buildingStore;
            BuildingResolver = buildingResolver;
            // This must run after settingsCaches is assigned above, because GetSettings reads it.
            BuildingSettings = GetSettings<CommonBuildingSettings>();
            Database = database;
            ModuleProjectSettings = moduleProjectSettings;
            ProjectName = projectName;
            ProjectSettings = projectSettings;
            TemplateLibrary = templateLibrary;
            TemplateLibraryPath = templateLibraryPath;
            WeatherFilePath = weatherFilePath;
            WeatherFileName = weatherFileName;
        }

        /// <summary>
        /// The store of auxiliary files for this context
        /// </summary>
        public IAuxiliaryFileStore AuxiliaryFiles => AuxiliaryFileStore;

        /// <summary>
        /// The store of UMI buildings resolved for this context
        /// </summary>
        public BuildingStore Buildings { get; }

        /// <summary>
        /// The stored per-project settings for each module
        /// </summary>
        public ProjectSettingsManager ModuleProjectSettings { get; }

        /// <summary>
        /// The name of the current UMI project
        /// </summary>
        public string ProjectName { get; }

        /// <summary>
        /// Global notes/settings for the current UMI project
        /// </summary>
        public ProjectSettings ProjectSettings { get; }

        /// <summary>
        /// Headers of a summary report
        /// </summary>
        public object SummaryHeader { get; }

        /// <summary>
        /// A loaded Basilisk template library
        /// </summary>
        public Library TemplateLibrary { get; private set; }

        /// <summary>
        /// the file path of a loaded Basilisk template library
        /// </summary>
        public string TemplateLibraryPath { get; private set; }

        /// <summary>
        /// The name of the epw weather file loaded into the UMI project
        /// </summary>
        public string WeatherFileName { get; }

        /// <summary>
        /// The path of an epw weather file loaded into the UMI project
        /// </summary>
        public string WeatherFilePath { get; }

        /// <summary>
        /// The directory where the UMI project may be storing auxiliary files
        /// </summary>
        internal AuxiliaryFileStore AuxiliaryFileStore { get; }

        internal IBuildingResolver BuildingResolver { get; }
        internal IMutableObjectSettingsCache<CommonBuildingSettings> BuildingSettings { get; }

        /// <summary>
        /// The local model object database
        /// </summary>
        internal IUmiDatabaseInterface Database { get; }

        /// <summary>
        /// Creates a new temporary project directory and returns its path.
        /// </summary>
        public string CreateProjectTempDir() {
            IWorkspace workspace = workspaceService.CreateNew(WorkspaceLifetime.Project);
            return workspace.RootPath;
        }

        /// <summary>
        /// Colors buildings in the active Rhino document via Falsecolor
        /// </summary>
        public void FalsecolorBuildings(IEnumerable<IUmiBuilding> buildings, Func<IUmiBuilding, Color?> getColor) {
            falsecolorer.FalsecolorActiveDoc(buildings, getColor);
        }

        /// <summary>
        /// Gets all stored results from the most recent energy simulations in this context.
        /// </summary>
        public List<EnergySimulationResults> GetLatestEnergyResults() {
            List<EnergySimulationResults> results = new List<EnergySimulationResults>();
            // Read models whose results cannot be materialised are skipped quietly, so the list
            // may be shorter than the number of stored objects.
            foreach (EnergySimulationResultsReadModel readModel in Database.GetObjects<EnergySimulationResultsReadModel>()) {
                try {
                    results.Add(readModel.ResultsObject);
                }
                catch { }
            }
            return results;
        }

        /// <summary>
        /// Gets all currently stored UMI objects
        /// </summary>
        public IList<UmiObject> GetObjects() {
            return Database.GetObjects();
        }

        /// <summary>
        /// Gets all currently stored UMI objects of a given type
        /// </summary>
        /// <typeparam name="ObjectT">The derived type to fetch</typeparam>
        public IList<ObjectT> GetObjects<ObjectT>() where ObjectT : IUmiObject, new() {
            return Database.GetObjects<ObjectT>();
        }

        /// <summary>
        /// Gets the settings of a given type associated with arbitrary Rhino objects.
        /// </summary>
        /// <remarks>
        /// Mutable settings caches are not guaranteed to live length in a context. Store the results of this method only in short-lived scopes, like in the current command.
        /// </remarks>
        /// <typeparam name="TSettings">A type which derives from <see cref="SettingsObject"/></typeparam>
        /// <returns></returns>
        public IMutableObjectSettingsCache<TSettings> GetSettings<TSettings>() where TSettings : SettingsObject, new() {
            // Only CommonBuildingSettings may own the common building properties; any other type
            // that shares them gets a read-only snapshot instead, so two mutable caches cannot
            // write the same values.
            string[] sharedProps = CommonBuildingSettings.SharedCommonUmiPropertyNames<TSettings>();
            if (typeof(TSettings) != typeof(CommonBuildingSettings) && sharedProps.Any()) {
                throw new ArgumentException($"Cannot get a mutable settings cache for type '{typeof(TSettings).Name}' because it contains common UMI building settings ({string.Join(", ", sharedProps)}). Use {nameof(GetSettingsSnapshot)} to get a read-only view of common building settings.");
            }

            return settingsCaches.GetMutableCache<TSettings>();
        }

        /// <summary>
        /// Gets the current settings of a given type associated with arbitrary Rhino objects.
        /// </summary>
        /// <typeparam name="TSettings">A type which derives from <see cref="SettingsObject"/></typeparam>
        /// <returns></returns>
        public IObjectSettingsCache<TSettings> GetSettingsSnapshot<TSettings>() where TSettings : SettingsObject, new() {
            return settingsCaches.GetSnapshot<TSettings>();
        }

        /// <summary>
        /// Stash a temporary file in the UMI project's working directory for short-term use. This data must be stored somewhere on disk and is not a durable store for data.
        /// </summary>
        /// <returns>The full path of the stored file</returns>
        public string StashTempFile(string path, bool overwrite) {
            // Only the file name is kept, so two sources with the same name go to the same target;
            // the overwrite flag decides what happens then.
            string filename = System.IO.Path.GetFileName(path);
            return defaultProjectWorkspace.CopyFileInto(filename, path, overwrite);
        }

        /// <summary>
        /// Stash an arbitrary text file in the UMI project's working directory for short-term use. This data must be stored somewhere on disk and is not a durable store for data.
        /// </summary>
        public string StashTempText(string filename, string contents) {
            return defaultProjectWorkspace.SaveText(filename, contents);
        }

        /// <summary>
        /// Stores the given objects in the context database
        /// </summary>
        public void StoreObjects(ICollection<IUmiObject> objects) {
            // An empty collection returns early, so the document is not marked as modified.
            if (!objects.Any()) {
                return;
            }

            // Each object Id must parse as a Guid, otherwise Guid.Parse throws before anything is
            // stored. Pending building settings for these ids are flushed before the data is
            // written.
            IEnumerable<Guid> modifiedSettingsIds = objects.Select(o => Guid.Parse(o.Id));
            BuildingSettings.FlushToDatabase(modifiedSettingsIds);
            Database.StoreData(objects);
            activeDocModifiedSetter.SetActiveDocModified();
        }

        public UmiContext WithOnlyBuildings(IReadOnlyCollection<IUmiBuilding> buildings) {
            // Any building not already in this context counts as added, and an exception is
            // thrown. The new store holds only the given buildings, while the database and caches
            // stay shared.
            IUmiBuilding[] toRemove = buildings.Except(Buildings.All).ToArray();
            if (toRemove.Any()) {
                throw new InvalidOperationException($"A context's building set can only be reduced ({toRemove.Length} building(s) were added)");
            }

            return new UmiContext(
                new BuildingStore(buildings), BuildingResolver,
                ProjectName, Database,
                ProjectSettings, TemplateLibrary,
                TemplateLibraryPath, WeatherFilePath,
                WeatherFileName, AuxiliaryFileStore,
                activeDocModifiedSetter, workspaceService, eventSource,
                falsecolorer,
                ModuleProjectSettings,
                settingsCaches, defaultProjectWorkspace
            );
        }

        internal void AddBuildings(params IUmiBuilding[] buildings) {
            AddBuildings((ICollection<IUmiBuilding>)buildings);
        }

        /// <summary>
        /// The store is updated first, so BuildingsAdded fires before the settings are copied. The
        /// building's values then overwrite any settings it already had.
        /// </summary>
        internal void AddBuildings(ICollection<IUmiBuilding> buildings) {
            Buildings.AddBuildings(buildings);
            foreach (IUmiBuilding building in buildings) {
                CommonBuildingSettings settings = BuildingSettings.GetOrCreate(building.Id);
                settings.TemplateName = building.TemplateName;
                settings.EnergySimulatorName = building.EnergySimulatorName;
                settings.FloorToFloorHeight = building.FloorToFloorDistanceRequested;
                settings.WindowToWallRatioE = building.WindowToWallRatioE;
                settings.WindowToWallRatioN = building.WindowToWallRatioN;
                settings.WindowToWallRatioRoof = building.WindowToWallRatioRoof;
                settings.WindowToWallRatioS = building.WindowToWallRatioS;
                settings.WindowToWallRatioW = building.WindowToWallRatioW;
            }
        }

        /// <summary>
        /// The settings are changed before resolving so the rebuilt buildings reflect them. Passing
        /// true makes settings for ids that had none.
        /// </summary>
        internal void ApplySettingsUpdates(ICollection<Guid> objectIds, Action<CommonBuildingSettings> setter) {
            foreach (Guid id in objectIds) {
                CommonBuildingSettings settings = BuildingSettings.GetOrCreate(id);
                setter(settings);
            }

            IUmiBuilding[] newBuildings = BuildingResolver.ResolveBuildings(objectIds, BuildingSettings, TemplateLibrary, true).ToArray();
            Buildings.AddBuildings(newBuildings);
        }

        /// <summary>
        /// Clear raises no BuildingsRemoved event, unlike DeleteBuilding.
        /// </summary>
        internal void ClearBuildings() {
            Buildings.Clear();
        }

        internal void DeleteBuilding(Guid id) {
            Buildings.DeleteBuilding(id);
        }

        internal void FlushAllSettingsCaches() {
            settingsCaches.FlushAll();
        }

        /// <summary>
        /// With no filter every building is rebuilt. Passing false means buildings with no settings
        /// are rebuilt as bare buildings and no settings are created for them. Rebuilt buildings go
        /// back through AddBuildings, which writes their values back into settings.
        /// </summary>
        internal void RebuildBuildings(Func<IUmiBuilding, bool> filter = null) {
            IEnumerable<Guid> idsToRebuild = Buildings.All.Where(filter ?? (_ => true)).Select(b => b.Id);
            IUmiBuilding[] newBuildings = BuildingResolver.ResolveBuildings(idsToRebuild, BuildingSettings, TemplateLibrary, false).ToArray();
            AddBuildings(newBuildings);
        }

        internal void SetTemplateLibrary(string path, Library library) {
            Library oldLibrary = TemplateLibrary;
            string oldPath = TemplateLibraryPath;

            // The new library is set before rebuilding because the rebuild resolves templates from
            // TemplateLibrary.
            TemplateLibrary = library;
            TemplateLibraryPath = path;
            activeDocModifiedSetter.SetActiveDocModified();

            try {
                // Only buildings that name a template are rebuilt. A failed rebuild is reported to
                // the Rhino command line, and the library change and its event still go ahead.
                RebuildBuildings(b => b.TemplateName != null);
            }
            catch (Exception e) {
                Rhino.RhinoApp.WriteLine("UMI internal error: An exception was thrown while rebuilding buildings after a template library load (" + e.Message + "). Please report this error, and consider saving and reloading your project.");
            }

            eventSource.NotifyTemplateLibraryChanged(oldPath, oldLibrary, path, library);
        }

        internal UmiContext WithDatabase(IUmiDatabaseInterface db) {
            return new UmiContext(
                Buildings, BuildingResolver,
                ProjectName, db, ProjectSettings, TemplateLibrary, TemplateLibraryPath,
                WeatherFilePath, WeatherFileName, AuxiliaryFileStore,
                activeDocModifiedSetter, workspaceService, eventSource,
                falsecolorer,
                ModuleProjectSettings,
                settingsCaches, defaultProjectWorkspace
            );
        }

        internal UmiContext WithWeatherFile(string newPath, string newName) {
            return new UmiContext(
                Buildings, BuildingResolver,
                ProjectName, Database, ProjectSettings, TemplateLibrary, TemplateLibraryPath,
                newPath, newName, AuxiliaryFileStore,
                activeDocModifiedSetter, workspaceService, eventSource,
                falsecolorer,
                ModuleProjectSettings,
                settingsCaches, defaultProjectWorkspace
            );
        }
    }
}

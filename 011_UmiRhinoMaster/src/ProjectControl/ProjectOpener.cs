/*
 * Opens a .umi bundle as the current UMI project in Rhino. LoadBundle runs a fixed sequence: it
 * gets the bundle path, checks the decimal separator, extracts the bundle into a fresh computation
 * workspace and opens the Rhino document inside it. It then repairs the project database by
 * pruning rows for objects not in the document and renaming legacy metric series. Finally it
 * resolves the UMI context and buildings, publishes the context as UmiContext.Current, records the
 * path as the last and most recent bundle, and raises the project-opened event. Each private
 * helper carries out one step of that sequence.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Umi.Core;
using Umi.RhinoMaster.Extensions;
using Umi.RhinoMaster.RecentProjects;
using Umi.RhinoMaster.Saving;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Conversion;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;

namespace Umi.RhinoMaster.ProjectControl
{
    internal class ProjectOpener
    {
        private readonly IBuildingResolver buildingResolver;
        private readonly IBundlePathGetter bundlePathGetter;
        private readonly IContextResolver contextResolver;
        private readonly LastBundlePathService lastBundlePathService;
        private readonly IRecentProjectsService recentProjectsService;
        private readonly IRhinoFacade rhino;
        private readonly UmiEventSource eventSource;
        private readonly IWorkspaceService workspaceService;

        public ProjectOpener(IBuildingResolver buildingResolver, IBundlePathGetter bundlePathGetter, IContextResolver contextResolver, LastBundlePathService lastBundlePathService, IRecentProjectsService recentProjectsService, IRhinoFacade rhino, UmiEventSource eventSource, IWorkspaceService workspaceService)
        {
            this.buildingResolver = buildingResolver;
            this.bundlePathGetter = bundlePathGetter;
            this.contextResolver = contextResolver;
            this.lastBundlePathService = lastBundlePathService;
            this.recentProjectsService = recentProjectsService;
            this.rhino = rhino;
            this.eventSource = eventSource;
            this.workspaceService = workspaceService;
        }

        /// <summary>
        /// A non-Success result from path selection or the separator check is returned unchanged,
        /// for example Cancel when the dialog is dismissed. After that, failures end as Failure
        /// with a message on the Rhino command line, and so does any exception thrown inside the
        /// try block. getBuildingObjectIds picks which document objects become buildings.
        /// </summary>
        public Result LoadBundle(
               bool interactive,
               Action<IEnumerable<string>> warnInteractively,
               Func<RhinoDoc, IEnumerable<Guid>> getBuildingObjectIds
           )
        {
            (string bundlePath, Result bundleRetrieveResult) = bundlePathGetter.GetExistingBundlePath(interactive);
            if (bundleRetrieveResult != Result.Success)
                return bundleRetrieveResult;

            // Ensure correct loading of UMI materials to prevent MATERIALDECIMALSEPARATOR warning
            Result dsResult = rhino.VerifyCurrentDecimalSeparator();
            if (dsResult != Result.Success)
                return dsResult;

            RecoverOldWorkspaces(workspaceService);
            IWorkspace? tempSpace = null;

            try
            {
                tempSpace = workspaceService.CreateNew(WorkspaceLifetime.Computation);

                // Extract the project files into the workspace
                UmiProject.ExtractInto(tempSpace.RootPath, bundlePath);

                var project = new UmiProject();
                var warnings = new List<string>();
                project.PopulateFrom(tempSpace.RootPath, warnings);

                rhino.WriteLine($"UMI bundle extracted to {tempSpace.RootPath}.");

                // A bundle without a Rhino document path cannot be opened, so loading stops here
                // before the document in Rhino is replaced.
                if (string.IsNullOrWhiteSpace(project.RhinoDocPath))
                {
                    rhino.WriteLine("UMI error: The .umi file has been corrupted and cannot be loaded (it does not have a Rhino document inside it)");
                    return Result.Failure;
                }

                // Open the Rhino document
                if (!LoadRhinoDocument(rhino, project.RhinoDocPath))
                {
                    rhino.WriteLine("UMI error: The project's Rhino document did not load successfully.");
                    return Result.Failure;
                }

                // A missing database is not fatal: a new one is created as umi.sqlite3 in the
                // workspace root, so pruning, migration and context resolution still have a
                // database to work on.
                if (project.Database is null)
                {
                    rhino.WriteLine("UMI warning: The project had no database, so it does not have defined buildings or simulation results. If this is an error close this file immediately without saving it and contact UMI support.");
                    string newDBPath = Path.Combine(tempSpace.RootPath, "umi.sqlite3");
                    project.Database = new UmiDatabaseInterface(newDBPath);
                }

                // After bundle extraction, doc is updated and objects are added
                RhinoDoc doc = rhino.ActiveDoc;

                // Clean the database of deleted objects
                List<Guid> knownObjectIds = doc.Objects
                    .Where(o => o is not null)
                    .Select(o => o.Id)
                    .ToList();
                // Ids are taken from the document just opened, with null table entries skipped, so
                // any database row whose object id is not among them is deleted.
                long objectsDeleted = PruneStaleDatabaseContents(project.Database, knownObjectIds);

                rhino.WriteLine($"Pruned {objectsDeleted} stale database objects.");

                // Upgrade old project metrics
                MigrateOldMetrics(project.Database);

                rhino.WriteLine("Old UMI metrics migrated.");

                // Create and set up the UMI context for this session
                string lastSegmentOfBundlePath = Path.GetFileNameWithoutExtension(bundlePath);
                // The context is named after the bundle file name without its extension, so
                // Campus.umi gives Campus. SingleOrDefault throws if more than one auxiliary file
                // is named project-settings.json, and the catch below turns that into Failure; if
                // no file has that name, null is passed. CreateDirectory returns the existing
                // sdl-common folder when the bundle already holds one.
                var contextResolution = contextResolver.ResolveContext(
                    doc,
                    lastSegmentOfBundlePath,
                    project.Database,
                    project.AuxiliaryFiles.SingleOrDefault(aux => Path.GetFileName(aux) == "project-settings.json")!,
                    project.TemplateLibraryPath,
                    project.WeatherFilePath,
                    // Made here as ProjectStarter makes it: a bundle need not hold the folder.
                    Directory.CreateDirectory(Path.Combine(tempSpace.RootPath, "sdl-common")).FullName
                );

                // Warnings are both echoed to the command line and handed to warnInteractively,
                // and the load goes on once that call returns.
                if (contextResolution.Warnings.Any())
                {
                    rhino.WriteLine("UMI warning: There were some warnings while loading the project:");
                    foreach (string warning in contextResolution.Warnings)
                    {
                        rhino.WriteLine(warning);
                    }

                    // Give the user a chance to back out and make changes if they see fit
                    warnInteractively(contextResolution.Warnings);
                }

                UmiContext context = contextResolution.ResolvedContext!;

                // We have a new context, so we set it as the Current immediately
                // so calls like DisplayConversion work and other conversion options
                UmiContext.Current = context;
                rhino.WriteLine("UMI context resolved.");

                // Setup and save buildings
                IEnumerable<IUmiBuilding> buildings = buildingResolver.ResolveBuildings(
                    getBuildingObjectIds(rhino.ActiveDoc),
                    context.BuildingSettings,
                    context.TemplateLibrary,
                    true); // always use Rhino objects over database objects for bundle files
                                     // these should remain in sync

                context.AddBuildings(buildings.ToArray());
                rhino.WriteLine("UMI buildings resolved and added to context.");

                // Save bundle location in process for other things to use
                lastBundlePathService.LastBundlePath = bundlePath;

                // Save bundle location for display in start panel
                recentProjectsService.AddRecentProject(lastSegmentOfBundlePath, bundlePath);

                // The open action has finished, so notify the rest of the UMI ecosystem
                eventSource.NotifyProjectOpened(context);

                rhino.WriteLine("All UMI open project actions completed.");

                return Result.Success;
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is reduced to its message here. Steps already
                // done, such as opening the Rhino document or setting UmiContext.Current, are not
                // rolled back.
                rhino.WriteLine($"UMI error: Could not load project ({ex.Message})");
                return Result.Failure;
            }
        }

        /// <summary>
        /// Opens the document by running Rhino's _Open command as a script with the path in double
        /// quotes, and reports whether that command returned Success. The blank-path check makes
        /// the method throw rather than run an empty _Open.
        /// </summary>
        bool LoadRhinoDocument(IRhinoFacade rhino, string docPath)
        {
            if (string.IsNullOrWhiteSpace(docPath))
                throw new ArgumentException("The Rhino document path is missing", nameof(docPath));

            string script = $"_Open \"{docPath}\"";

            Result openResult = rhino.RunScriptGetResult(script, true);

            return openResult == Result.Success;
        }

        /// <summary>
        /// Renames legacy result series in bulk. Each entry pairs an old namespace and series name
        /// with the new combined name, so the Heating series under Umi Energy becomes SDL/Heating.
        /// </summary>
        void MigrateOldMetrics(IUmiDatabaseInterface db)
        {
            var fromAndToMigrations = new[]
            {
                new NamespacedSeriesMigrationData("Umi Energy", "Total Area", "SDL Energy/Total Area"),
                new NamespacedSeriesMigrationData("Umi Energy", "Cooling", "SDL/Cooling"),
                new NamespacedSeriesMigrationData("Umi Energy", "Heating", "SDL/Heating"),
                new NamespacedSeriesMigrationData("Umi Energy", "Domestic Hot Water", "SDL/Domestic Hot Water"),
                new NamespacedSeriesMigrationData("Umi Energy", "Equipment", "SDL/Equipment"),
                new NamespacedSeriesMigrationData("Umi Energy", "Lighting", "SDL/Lighting"),
                new NamespacedSeriesMigrationData("Umi Energy", "Total Energy", "SDL/Total Operational Energy"),
                new NamespacedSeriesMigrationData("Umi Energy", "Window Radiation", "SDL/Window Radiation"),

                new NamespacedSeriesMigrationData("Umi Lifecycle", "EEBuilding", "SDL/Building Embodied Energy"),
                new NamespacedSeriesMigrationData("Umi Lifecycle", "ECBuilding", "SDL/Building Embodied CO2"),
                new NamespacedSeriesMigrationData("Umi Lifecycle", "EEFacade", "SDL/Facade Embodied Energy"),
                new NamespacedSeriesMigrationData("Umi Lifecycle", "ECFacade", "SDL/Facade Embodied CO2"),
                new NamespacedSeriesMigrationData("Umi Lifecycle", "EEWindow", "SDL/Windows Embodied Energy"),
                new NamespacedSeriesMigrationData("Umi Lifecycle", "ECWindow", "SDL/Windows Embodied CO2"),

                new NamespacedSeriesMigrationData("Umi Lifecycle", "_EFloorArea", "SDL Lifecycle/Floor Area"),
                new NamespacedSeriesMigrationData("Umi Lifecycle", "_EFacadeArea", "SDL Lifecycle/Facade Area"),

                new NamespacedSeriesMigrationData("Umi Mobility", "walkability", "SDL/Walkability"),
                new NamespacedSeriesMigrationData("Umi Mobility", "bikeability", "SDL/Bikeability"),
            };

            db.MigrateNamespacedSeries(fromAndToMigrations);
        }

        /// <summary>
        /// Collects every object id the database knows, from both raw settings rows and stored
        /// objects with duplicates removed, subtracts the ids of objects in the Rhino document and
        /// deletes the rest. Matching is exact string comparison against Guid.ToString(), the
        /// lowercase hyphenated form. For example, settings ids {A, B} and object ids {B, C} with
        /// only B in the document delete A and C, and the count DeleteObjects reports is returned.
        /// </summary>
        static long PruneStaleDatabaseContents(IUmiDatabaseInterface db, IEnumerable<Guid> knownObjectIds)
        {
            IEnumerable<string> allDboIds = db.GetRawSettings()
                .Select(setting => setting.ObjectId)
                .Concat(db.GetAllObjectIds())
                .Distinct();

            IEnumerable<string> knownIds = knownObjectIds
                .Select(id => id.ToString());

            IEnumerable<string> orphanedIds = allDboIds.Except(knownIds);

            // The id queries above are deferred, so they are evaluated only when DeleteObjects
            // enumerates orphanedIds.
            long objectsDeleted = db.DeleteObjects(orphanedIds);
            db.FlushDeletions();

            return objectsDeleted;
        }

        /// <summary>
        /// Recovers workspaces left in the system temp folder only when this is the sole running
        /// process with this executable's name; the count includes the current process, so
        /// workspaces of a second running instance are left alone. Any exception, such as from
        /// process enumeration or locked files, is swallowed so that loading continues.
        /// </summary>
        void RecoverOldWorkspaces(IWorkspaceService workspaceService)
        {
            try
            {
                if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length == 1)
                {
                    workspaceService.RecoverExisting(Path.GetTempPath());
                }
            }
            catch
            {
                // Let inaccessible files lie
            }
        }
    }
}

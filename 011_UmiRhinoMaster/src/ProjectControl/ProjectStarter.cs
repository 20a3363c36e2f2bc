using Rhino;
using Rhino.Commands;
using System;
using System.IO;
using Umi.Core;
using Umi.RhinoMaster.Extensions;
using Umi.RhinoMaster.Saving;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Conversion;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Summarization;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;

using ProjectSettings = Umi.RhinoServices.ProjectSettings;

namespace Umi.RhinoMaster.ProjectControl
{
    /// <summary>
    /// Starts a new project from the active Rhino document. Its collaborators are supplied through
    /// the constructor.
    /// </summary>
    class ProjectStarter
    {
        private readonly IBundlePathGetter bundlePathGetter;
        private readonly IContextResolver contextResolver;
        private readonly UmiEventSource eventSource;
        private readonly IFileSystem fileSystem;
        private readonly LastBundlePathService lastBundlePathService;
        private readonly IUmiLayersManager layersManager;
        private readonly RecentProjects.IRecentProjectsService recentProjectsService;
        private readonly IRhinoFacade rhino;
        private readonly ISaveHookBypasser saveHookBypasser;
        private readonly ISaver saver;
        private readonly SummaryProviderRegistrar summaryProviderRegistrar;
        private readonly IWorkspaceService workspaceService;

        public ProjectStarter(
            IBundlePathGetter bundlePathGetter,
            IContextResolver contextResolver,
            UmiEventSource eventSource,
            IFileSystem fileSystem,
            LastBundlePathService lastBundlePathService,
            IUmiLayersManager layersManager,
            RecentProjects.IRecentProjectsService recentProjectsService,
            IRhinoFacade rhino,
            ISaveHookBypasser saveHookBypasser,
            ISaver saver,
            SummaryProviderRegistrar summaryProviderRegistrar,
            IWorkspaceService workspaceService)
        {
            this.bundlePathGetter = bundlePathGetter;
            this.contextResolver = contextResolver;
            this.eventSource = eventSource;
            this.fileSystem = fileSystem;
            this.lastBundlePathService = lastBundlePathService;
            this.layersManager = layersManager;
            this.recentProjectsService = recentProjectsService;
            this.rhino = rhino;
            this.saveHookBypasser = saveHookBypasser;
            this.saver = saver;
            this.summaryProviderRegistrar = summaryProviderRegistrar;
            this.workspaceService = workspaceService;
        }

        // during a new project startup, we know that we don't have a bundle context, but we don't know what
        // type of database we should use - so we pass in a delegate to be called once we have a path to the
        // database (the bundle path) - createDatabase will have the path to the bundle, and return a database object
        public Result StartNewProjectFromActiveDoc(bool interactive, string epwPath, string templateLibraryPath, string auxFilesKey, Func<string, IUmiDatabaseInterface> createDatabase)
        {
            // Both checks run before any prompt or file write, so a failing check leaves the
            // document and disk untouched.
            var verifyDecimalSeparator = rhino.VerifyCurrentDecimalSeparator();

            if (verifyDecimalSeparator != Result.Success)
            {
                return verifyDecimalSeparator;
            }

            var unitSystemCheck = rhino.VerifyActiveDocModelUnitSystem();
            if (unitSystemCheck != Result.Success)
            {
                return unitSystemCheck;
            }

            // get the bundle path
            string geometryPathToRestoreHack = null;
            try
            {
                // A non-Success result returns here, before anything has been saved or created.
                var (bundlePath, bundlePathResult) = bundlePathGetter.GetNewBundlePath(interactive);
                if (bundlePathResult != Result.Success)
                {
                    return bundlePathResult;
                }

                // This is the file name with its last extension removed, so a path ending in
                // "Campus.v2.x" gives "Campus.v2".
                var projectNameFromBundlePath = Path.GetFileNameWithoutExtension(bundlePath);

                using(saveHookBypasser.CreateBypassContext()) // we don't want saves to be attempted while we're setting the bundle
                {
                    // An untitled document has no name. After the save to the temp file it should
                    // carry one, so a name that is still empty means the save did not take, and
                    // the start stops with Failure.
                    if (string.IsNullOrEmpty(rhino.ActiveDocName)) // if a project has been started in an untitled document
                    {
                        // save the geometry to a temporary file
                        geometryPathToRestoreHack = Path.Combine(System.IO.Path.GetTempPath(), "umi-geometry.3dm");
                        rhino.RunScript($"-Save \"{geometryPathToRestoreHack}\"", true);
                        // temporary hack until we figure out why we're not properly cataching the file saved event
                        if (string.IsNullOrEmpty(rhino.ActiveDocName))
                        {
                            rhino.WriteLine("UMI could not save the initial document geometry. Try saving the document before starting a new UMI project.");
                            return Result.Failure;
                        }
                    }
                    else // the project was started inside of a geometry file
                    {
                        // make sure the document geometry file gets saved so that we detach it from it's current bundle (if that's the case)
                        // as the document can only reference one bundle path (file_index - if we don't do this we'd be modifying the wrong model)
                        rhino.RunScript("_Save", true);
                    }
                }

                // Allocate a new workspace and copy over the template library into it
                IWorkspace newWorkspace = workspaceService.CreateNew(WorkspaceLifetime.ProjectSession);
                string databasePath = Path.Combine(newWorkspace.RootPath, "umi.sqlite3");
                string templateLibraryFilename = Path.GetFileName(templateLibraryPath);
                string templateLibraryWorkingCopyPath = Path.Combine(newWorkspace.RootPath, templateLibraryFilename);
                // Overwrite is off, so the working copy must not already exist in the new
                // workspace. Later edits go to this copy, not to templateLibraryPath.
                fileSystem.Copy(src: templateLibraryPath, dst: templateLibraryWorkingCopyPath, overwrite: false);

                // use the current document as the model for the umi context
                using (saveHookBypasser.CreateBypassContext())
                {
                    // Failing to create layers is not fatal. It is only reported, and the geometry
                    // save below is skipped.
                    var umiLayersCreated = layersManager.CreateUmiLayers(rhino.ActiveDoc);

                    if (!umiLayersCreated)
                    {
                        rhino.WriteLine("The UMI project layers could not be created. If this geometry was imported from another UMI project, this warning can be ignored. Otherwise, make sure you have no Rhino layer named 'umi', and run the 'UmiCreateLayers' command.");
                    }
                    else
                    {
                        rhino.RunScript("_Save", false); // otherwise, save the geometry, but don't create another bundle (which we'd normally do for a save in this script)
                    }
                }

                try
                {
                    RhinoServices.Helpers.ParseEpwName(epwPath);
                }
                catch { }

                // set up the folder for additional user specified files
                var auxFilesPath = Path.Combine(newWorkspace.RootPath, auxFilesKey);
                // The aux folder is a subfolder of the workspace root, named by auxFilesKey.
                fileSystem.CreateDirectory(auxFilesPath);

                // Get the context
                var resolvedContext = contextResolver.ResolveContext(rhino.ActiveDoc, projectNameFromBundlePath, createDatabase(databasePath), new ProjectSettings(), templateLibraryWorkingCopyPath, epwPath, auxFilesPath);

                // save the bundle

                // save the model (NOTE: do not use a bypass context so that any geometry changes since the file was last saved
                // will be saved in project/current/Rhino.3dm once the first umi model save is triggered

                bool saved = false;
                // Each attempt builds a fresh PreparedSave from the current bundlePath, so a retry
                // saves to the newly chosen location. The loop ends only on a successful save or
                // when choosing a new path returns anything but Success.
                do
                {
                    var saveToExecute = new PreparedSave(bundlePath, rhino.ActiveDocPath, resolvedContext.ResolvedContext, SaveInitiator.NewProjectInitialSave, interactive, new ProjectSummary());
                    var saveResult = saver.Execute(saveToExecute, true);
                    saved = saveResult.Succeeded;

                    if (!saved)
                    {
                        string saveFailedMessage = $"Bundle could not be saved: {saveResult.Exception.Message} Please choose a new bundle location.";

                        if (interactive)
                        {
                            rhino.ShowMessageBox(saveFailedMessage, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                        else
                        {
                            rhino.WriteLine(saveFailedMessage);
                        }

                        var (saveToBundlePath, saveBundlePathResult) = bundlePathGetter.GetNewBundlePath(interactive);
                        // bundlePath is overwritten before the result is checked. On a non-Success
                        // result the method returns at once and the value goes unused.
                        bundlePath = saveToBundlePath;
                        if (saveBundlePathResult != Result.Success)
                        {
                            return saveBundlePathResult;
                        }
                    }
                } while (!saved);

                // The context becomes current only after the bundle has saved. A failure at any
                // earlier step returns without changing UmiContext.Current here. The last-path and
                // recent-project records then use the path that actually saved.
                UmiContext.Current = resolvedContext.ResolvedContext;
                lastBundlePathService.LastBundlePath = bundlePath;
                recentProjectsService.AddRecentProject(projectNameFromBundlePath, bundlePath);

                rhino.WriteLine("Active UMI model set to " + rhino.ActiveDocPath);

                // This is raised last, so handlers already see the new UmiContext.Current.
                eventSource.NotifyProjectOpened(UmiContext.Current);

                return Result.Success;
            }
            catch (Exception e)
            {
                rhino.WriteLine("New UMI project failed: " + e.Message);
                if (interactive)
                {
                    rhino.ShowMessageBox(e.Message, "New project error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                return Result.Failure;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Summarization;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoMaster.Saving;

/// <summary>
/// Runs a command-initiated bundle save: asks for a path, saves the Rhino document with the save
/// hooks suppressed, summarizes the project, then exports the bundle.
/// </summary>
internal class ManualSaver
{
    public Result Execute(
        IRhinoFacade rhino,
        ISaveHookBypasser saveHookBypasser,
        ISaver saver,
        RecentProjects.IRecentProjectsService recentProjectsService,
        LastBundlePathService lastBundlePathService,
        UmiContext context,
        IEnumerable<ISummaryProvider> summaryProviders,
        RunMode mode,
        Func<Tuple<string, Result>> getPath,
        bool updateLastBundlePath)
    {
        if (context == null) throw new ArgumentNullException(nameof(context));

        // The path callback decides cancellation; any result other than Success is returned as is
        // and nothing is saved.
        var getPathResult = getPath();
        var saveResult = getPathResult.Item2;
        if (saveResult != Result.Success) return saveResult;
        string path = getPathResult.Item1;

        // The bypass makes SaveListener ignore this Save, so no second pending save is queued for
        // the same document.
        using (saveHookBypasser.CreateBypassContext()) // Because we're going to run the Save command here manually
        {
            rhino.RunScript("Save", true);
        }

        // This synchronous (possibly slow) summarization operation is a consequence of basing the UMI bundle
        // on an OpenNURBS *file*, rather than an OpenNURBS *object*. In theory, a new OpenNURBS archive
        // could be created that simply refers back to (parts of) the original Rhino .3dm file, with at most a
        // complete archive being necessary in the case of a whole-project export.
        var projectSummaryFactory = new ProjectSummaryFactory(new BuildingGeometryProvider(), summaryProviders);

        rhino.WriteLine("Generating project summary...");
        // The summary is built after the Save so it reflects the document as just written.
        var projectSummary = projectSummaryFactory.CreateSummary(context, 0.01);

        rhino.WriteLine("Exporting UMI bundle...");
        var preparedSave = new PreparedSave(path, rhino.ActiveDocPath, context, SaveInitiator.Command, mode == RunMode.Interactive, projectSummary);
        var saveResult2 = saver.Execute(preparedSave, true);

        if (saveResult2.Succeeded)
        {
            string projectName = Path.GetFileNameWithoutExtension(path);
            recentProjectsService.AddRecentProject(projectName, path);
            // Save As passes true here, while Save Copy passes false so later hook-driven saves
            // keep going to the old bundle.
            if (updateLastBundlePath) lastBundlePathService.LastBundlePath = path;

            rhino.WriteLine($"UMI bundle exported to {path}");
            UmiEventSource.Instance.NotifyProjectSaved();
            return Result.Success;
        }
        else
        {
            // Failure here is not sent to the failure reporter; only the command result reports
            // it.
            return Result.Failure;
        }
    }
}

/*
 * Writes a prepared save to a UMI bundle file. Execute flushes settings caches, optionally runs
 * the project-saving callback, and writes the project summary as project.json into the context's
 * auxiliary files. It then attaches stored auxiliary files whose names are not already taken and
 * saves the project with a generated project-settings.json entry. Callback and summary errors only
 * produce warnings. A failure in the final save is returned as a failed SaveResult rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Rhino;
using Umi.Core;
using Umi.RhinoMaster.RecentProjects;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;

namespace Umi.RhinoMaster.Saving;

internal class Saver : ISaver
{
    private readonly Action<UmiContext> onProjectSaving;
    private readonly IRecentProjectsService recentProjects;
    private readonly IRhinoFacade rhino;
    private readonly IWorkspaceService workspaceService;

    public Saver(IWorkspaceService workspaceService, IRecentProjectsService recentProjects, IRhinoFacade rhino, Action<UmiContext> onProjectSaving)
    {
        this.onProjectSaving = onProjectSaving;
        this.rhino = rhino;
        this.recentProjects = recentProjects;
        this.workspaceService = workspaceService;
    }

    public SaveResult Execute(PreparedSave save, bool notifyEventHandlers)
    {
        // A missing bundle path is a caller error and throws, unlike the later steps, whose
        // failures are reported in the result.
        if (save.BundlePath == null) throw new InvalidOperationException("The prepared save has no bundle path");

        save.Context.FlushAllSettingsCaches(); // Defensive measure; should *not* need to save engines, but we'll do it anyway

        if (notifyEventHandlers)
        {
            try
            {
                // The callback's exception becomes a command-line warning, so a failing saving
                // handler cannot stop the export.
                onProjectSaving(save.Context);
            }
            catch (Exception e)
            {
                rhino.WriteLine("UMI warning: An exception was thrown before saving the project (" + e.Message + ")");
            }
        }

        using var workspace = workspaceService.CreateNew(WorkspaceLifetime.Temporary);

        var project = new UmiProject
        {
            Database = save.Context.Database,
            RhinoDocPath = save.RhinoDocPath,
            TemplateLibraryPath = save.Context.TemplateLibraryPath,
            WeatherFilePath = save.Context.WeatherFilePath
        };

        var allWarnings = new List<string>();

        try
        {
            // A summary with no features list logs a count of 0.
            rhino.WriteLine($"Exporting {save.ProjectSummary.features?.Count ?? 0} feature(s)");

            using var jsonStream = save.Context.AuxiliaryFiles.CreateNewFileStream("project.json");
            using var jsonStreamWriter = new StreamWriter(jsonStream);
            using var jsonTextWriter = new JsonTextWriter(jsonStreamWriter) { Formatting = Formatting.Indented };

            var serializer = new JsonSerializer();
            serializer.Serialize(jsonTextWriter, save.ProjectSummary);

            if (save.ProjectSummary.warnings != null) allWarnings.AddRange(save.ProjectSummary.warnings);
        }
        catch (Exception e)
        {
            allWarnings.Add("The JSON project summary could not be saved, so the project will not be viewable in the UMI dashboard (" + e.Message + ")");
        }

        // Names already attached to the project, plus project-settings.json, which is supplied
        // separately as virtual content, are excluded so no name appears twice in the bundle. The
        // match is on file name only: a stored file at C:\tmp\project-settings.json is skipped
        // even though its folder differs.
        var establishedAuxNames = project.AuxiliaryFiles.Select(Path.GetFileName).Append("project-settings.json").ToArray();
        bool FilterNotAlreadyTaken(string path) => !establishedAuxNames.Contains(Path.GetFileName(path));

        foreach (var auxFilePath in save.Context.AuxiliaryFileStore.StoredFilePaths.Where(FilterNotAlreadyTaken))
            project.AddAuxiliaryFile(auxFilePath);

        // Warnings are printed before the final save, so they appear even if that save fails.
        foreach (string warning in allWarnings) rhino.WriteLine($"UMI bundle export warning: {warning}");

        try
        {
            var virtualAux = VirtualAuxContent(save.Context.ProjectSettings, save.Context.SummaryHeader);
            project.Save(save.BundlePath, virtualAux);
            recentProjects.AddRecentProject(save.Context.ProjectName, save.BundlePath);

            rhino.WriteLine($"Saved project to {save.BundlePath}");
            UmiEventSource.Instance.NotifyProjectSaved();

            return SaveResult.Success(allWarnings);
        }
        catch (Exception e)
        {
            return SaveResult.Failure(e, allWarnings);
        }
    }

    /// <summary>
    /// The settings are serialized to indented JSON lazily, only when project.Save enumerates this
    /// sequence, so serialization errors surface inside that save's try block.
    /// </summary>
    private IEnumerable<VirtualAuxiliaryEntry> VirtualAuxContent(ProjectSettings settings, object jsonHeader)
    {
        yield return new VirtualAuxiliaryEntry(
            "project-settings.json",
            JsonConvert.SerializeObject(settings, Formatting.Indented));
    }
}

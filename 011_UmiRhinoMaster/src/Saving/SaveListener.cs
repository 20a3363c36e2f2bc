using System;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Summarization;

namespace Umi.RhinoMaster.Saving;

/// <summary>
/// Reacts to Rhino document saves by preparing a bundle save for the last bundle path; the save
/// itself usually runs later on idle.
/// </summary>
internal class SaveListener
{
    private readonly IContextService contextService;
    private readonly LastBundlePathService lastBundlePathService;
    private readonly IRhinoFacade rhino;
    private readonly ISaveCoordinator saveCoordinator;
    private readonly ISaveHookBypasser saveHookBypasser;
    private readonly SummaryProviderRegistrar summaryProviderRegistrar;

    public SaveListener(
        IContextService contextService,
        LastBundlePathService lastBundlePathService,
        IRhinoFacade rhino,
        ISaveCoordinator saveCoordinator,
        ISaveHookBypasser saveHookBypasser,
        SummaryProviderRegistrar summaryProviderRegistrar)
    {
        this.contextService = contextService;
        this.lastBundlePathService = lastBundlePathService;
        this.rhino = rhino;
        this.saveCoordinator = saveCoordinator;
        this.saveHookBypasser = saveHookBypasser;
        this.summaryProviderRegistrar = summaryProviderRegistrar;
    }

    public void OnEndSaveDocument(string filename, bool exportSelected)
    {
        // Throws before any other check, so a document save with no bundle path fails even when
        // the save would otherwise be ignored.
        if (lastBundlePathService.LastBundlePath == null) throw new InvalidOperationException("There is no set bundle path to save to");
        if (exportSelected) return; // We don't want to overwrite the UMI bundle if the user only wants to export selected Rhino objects
        // Set while ManualSaver runs Save itself, which exports the bundle on its own.
        if (saveHookBypasser.BypassSaveHooks) return;
        if (contextService.Context == null) return;

        // Saves started by a command are run on idle; UI saves stay pending until something calls
        // SavePending(false).
        var initiator = rhino.InCommand() ? SaveInitiator.Command : SaveInitiator.AutosaveOrRhinoShutdown;

        // This synchronous (possibly slow) summarization operation is a consequence of basing the UMI bundle
        // on an OpenNURBS *file*, rather than an OpenNURBS *object*. In theory, a new OpenNURBS archive
        // could be created that simply refers back to (parts of) the original Rhino .3dm file, with at most a
        // complete archive being necessary in the case of a whole-project export.
        var projectSummaryFactory = new ProjectSummaryFactory(new BuildingGeometryProvider(), summaryProviderRegistrar.KnownProviders);

        var projectSummary = projectSummaryFactory.CreateSummary(contextService.Context, 0.01);
        // The document path comes from the event filename, not from the active document.
        var preparedSave = new PreparedSave(lastBundlePathService.LastBundlePath, filename, contextService.Context, initiator, true, projectSummary);
        // Throws if another save is still pending.
        saveCoordinator.SetPendingSave(preparedSave);

        // During New the old context is about to go away, so the save runs immediately and
        // includes UI-initiated saves.
        if (rhino.CommandNameStackContains("New")) saveCoordinator.SavePending(false); // We *must* save before the old project is disposed of
    }
}

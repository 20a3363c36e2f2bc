/*
 * Read-only set of everything one bundle save needs: target bundle path, Rhino document path, UMI
 * context, what started the save, whether message boxes may be shown, and the precomputed project
 * summary. The save listener and ManualSaver build it, and Saver.Execute consumes it, directly or
 * later through the save coordinator.
 */
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Summarization;

namespace Umi.RhinoMaster.Saving;

internal class PreparedSave
{
    public PreparedSave(
        string bundlePath,
        string rhinoDocPath,
        UmiContext context,
        SaveInitiator initiator,
        bool interactive,
        ProjectSummary projectSummary)
    {
        BundlePath = bundlePath;
        Context = context;
        Initiator = initiator;
        Interactive = interactive;
        ProjectSummary = projectSummary;
        RhinoDocPath = rhinoDocPath;
    }

    public string BundlePath { get; }
    public UmiContext Context { get; }
    public SaveInitiator Initiator { get; }
    public bool Interactive { get; }
    public ProjectSummary ProjectSummary { get; }
    public string RhinoDocPath { get; }
}

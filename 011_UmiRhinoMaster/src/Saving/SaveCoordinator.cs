using System;

namespace Umi.RhinoMaster.Saving;

/// <summary>
/// Holds at most one prepared save and runs it later, usually on idle, reporting any failure.
/// </summary>
internal class SaveCoordinator : ISaveCoordinator
{
    private readonly ISaveFailureReporter saveFailureReporter;
    private readonly ISaver saver;

    private PreparedSave pendingSave;

    public SaveCoordinator(ISaveFailureReporter saveFailureReporter, ISaver saver)
    {
        this.saveFailureReporter = saveFailureReporter;
        this.saver = saver;
    }

    /// <summary>
    /// When commandOnly is true, a pending save started from the UI is dropped without running; it
    /// is cleared either way.
    /// </summary>
    public void SavePending(bool commandOnly)
    {
        if (pendingSave != null)
        {
            if (!commandOnly || pendingSave.Initiator == SaveInitiator.Command)
            {
                var saveResult = saver.Execute(pendingSave, true);
                if (!saveResult.Succeeded) saveFailureReporter.ReportSaveFailure(saveResult.Exception, pendingSave.Interactive);
            }
        }

        // Cleared even when the save fails or is skipped, so a failed save is never retried.
        pendingSave = null;
    }

    public void SetPendingSave(PreparedSave save)
    {
        // Only one save may be pending; a second SetPendingSave before SavePending throws.
        if (pendingSave != null) throw new InvalidOperationException("A save is already pending");
        pendingSave = save;
    }

    public void OnIdle(object sender, EventArgs e)
    {
        // In Rhino, any exception from this point will result in UMI being completely disabled
        // for the remainder of the session, so we prefer losing the save data to notify the user.

        try
        {
            // Idle saves only run command-initiated saves.
            SavePending(true);
        }
        catch
        {
        }
    }
}

/*
 * When Rhino is closing, saves pending work through the save coordinator and then deletes the
 * session workspaces; both dependencies are required at construction, and a null throws
 * ArgumentNullException.
 */
namespace Umi.RhinoMaster;

using System;

using Umi.RhinoMaster.Saving;
using Umi.RhinoServices.Workspaces;

internal class ShutdownHandler
{
  private readonly ISaveCoordinator  saveCoordinator;
  private readonly IWorkspaceService workspaces;

  public ShutdownHandler(ISaveCoordinator saveCoordinator, IWorkspaceService workspaces)
  {
    this.saveCoordinator    = saveCoordinator ?? throw new ArgumentNullException(nameof(saveCoordinator));
    this.workspaces         = workspaces ?? throw new ArgumentNullException(nameof(workspaces));
  }

  public void OnRhinoClosing(object sender, EventArgs e)
  {
    this.saveCoordinator.SavePending(false);
    this.workspaces.DeleteSessionWorkspaces();
  }
}

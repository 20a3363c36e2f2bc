/*
 * Creates workspaces with a lifetime, Transient (equal to Manual) by default. It can also recover
 * existing workspaces and delete session workspaces.
 */
namespace Umi.RhinoServices.Workspaces
{
    public interface IWorkspaceService
    {
        IWorkspace CreateNew(WorkspaceLifetime lifetime = WorkspaceLifetime.Transient);

        IWorkspace CreateNewAt(string root, WorkspaceLifetime lifetime);

        void DeleteSessionWorkspaces();

        void RecoverExisting(string root);
    }
}

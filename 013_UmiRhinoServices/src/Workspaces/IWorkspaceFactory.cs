/*
 * Creates a new workspace at a path or recovers one there.
 */
namespace Umi.RhinoServices.Workspaces
{
    internal interface IWorkspaceFactory
    {
        IWorkspace CreateNewWorkspace(string path);

        IWorkspace RecoverWorkspace(string path);
    }
}

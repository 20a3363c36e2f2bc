/*
 * Creates and recovers workspaces by passing its stored file system, together with the caller's
 * path, to Workspace, so callers such as WorkspaceService supply only the path.
 */
using Umi.RhinoServices.Facades;

namespace Umi.RhinoServices.Workspaces
{
    /// <summary>Default implementation of IWorkspaceFactory.</summary>
    internal class WorkspaceFactory : IWorkspaceFactory
    {
        private readonly IFileSystem fileSystem;

        public WorkspaceFactory(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public IWorkspace CreateNewWorkspace(string path)
        {
            return Workspace.CreateNew(fileSystem, path);
        }

        public IWorkspace RecoverWorkspace(string path)
        {
            return Workspace.Recover(fileSystem, path);
        }
    }
}

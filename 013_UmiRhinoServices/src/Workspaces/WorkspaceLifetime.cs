namespace Umi.RhinoServices.Workspaces
{
    /// <summary>
    /// Describes the length of time a workspace should persist.
    /// </summary>
    public enum WorkspaceLifetime
    {
        /// <summary>
        /// Valid until the client disposes of the workspace.
        /// </summary>
        Manual = 0,

        /// <summary>
        /// Valid for the current umi session.
        /// </summary>
        Session = 2,

        /// <summary>
        /// Valid for as long as the project lasts.
        /// </summary>
        Project = 1,

        /// <summary>
        /// Disposed by the client, like Manual.
        /// </summary>
        Transient = Manual,

        Temporary = Manual,

        /// <summary>
        /// Holds an opened project's files; kept for the session, since opening the project's
        /// document closes the previous project.
        /// </summary>
        Computation = Session,

        ProjectSession = Project
    }
}

/*
 * Creates workspace directories under a root, each named with a lifetime prefix plus a random
 * name, and keeps lists of project and session workspaces so they can be disposed together.
 * Project workspaces are disposed when the event source raises ProjectClosed, session workspaces
 * when DeleteSessionWorkspaces is called, and transient ones are never tracked. RecoverExisting
 * rebuilds both lists by scanning a root for directories whose names carry the project or session
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoServices.Workspaces
{
    /// <summary>Responsible for creation and recovery of workspaces.</summary>
    internal class WorkspaceService : IWorkspaceService
    {
        /// <summary>
        /// These prefixes are the only record on disk of a workspace's lifetime; RecoverExisting
        /// sorts directories back into the lists by them, so changing a prefix leaves existing
        /// directories unrecognised.
        /// </summary>
        private const string transientWorkspacePrefix = "umi.transient.";
        private const string projectWorkspacePrefix = "umi.project.";
        private const string sessionWorkspacePrefix = "umi.session.";

        private readonly IWorkspaceFactory workspaceFactory;
        private readonly string defaultRoot;

        private readonly List<IWorkspace> projectWorkspaces = new List<IWorkspace>();
        private readonly List<IWorkspace> sessionWorkspaces = new List<IWorkspace>();

        public WorkspaceService(string root, UmiEventSource eventSource, IWorkspaceFactory workspaceFactory)
        {
            this.defaultRoot = root;
            this.workspaceFactory = workspaceFactory;
            // The handler captures this service, so the event source keeps it reachable for as
            // long as that source lives.
            eventSource.ProjectClosed += (s, e) => DeleteProjectWorkspaces();
        }

        public IWorkspace CreateNew(WorkspaceLifetime lifetime)
        {
            // Create a new workspace in the default workspace subdirectory.
            return CreateNewAt(defaultRoot, lifetime);
        }

        public IWorkspace CreateNewAt(string root, WorkspaceLifetime lifetime)
        {
            switch (lifetime)
            {
                case WorkspaceLifetime.Project:
                    {
                        // Path.GetRandomFileName supplies a random directory name, which gives
                        // paths of the form root/umi.project.<random>.
                        var directory = projectWorkspacePrefix + Path.GetRandomFileName();
                        var path = Path.Combine(root, directory);
                        var workspace = workspaceFactory.CreateNewWorkspace(path);
                        projectWorkspaces.Add(workspace);
                        return workspace;
                    }
                case WorkspaceLifetime.Session:
                    {
                        var directory = sessionWorkspacePrefix + Path.GetRandomFileName();
                        var path = Path.Combine(root, directory);
                        var workspace = workspaceFactory.CreateNewWorkspace(path);
                        sessionWorkspaces.Add(workspace);
                        return workspace;
                    }
                case WorkspaceLifetime.Transient:
                    {
                        var directory = transientWorkspacePrefix + Path.GetRandomFileName();
                        var path = Path.Combine(root, directory);
                        // Transient (also Manual and Temporary) workspaces are not added to any
                        // list, so disposing them is left to the caller.
                        return workspaceFactory.CreateNewWorkspace(path);
                    }
                // Any value outside the three handled lifetimes, such as a cast integer, throws
                // instead of creating a directory.
                default:
                    throw new ArgumentException("Unknown workspace lifetime");
            }
        }

        public void RecoverExisting(string rootPath)
        {
            // A missing root is treated as nothing to recover rather than as an error.
            if (!Directory.Exists(rootPath)) return;

            foreach (var directory in Directory.EnumerateDirectories(rootPath))
            {
                // Takes the last path segment, which is the directory's own name; transient and
                // unrelated directories match neither prefix below and are left alone.
                var directoryName = directory.Split(Path.DirectorySeparatorChar).Last();

                // Only recover project and session workspaces.
                if (directoryName.StartsWith(projectWorkspacePrefix))
                {
                    var workspace = workspaceFactory.RecoverWorkspace(directory);
                    projectWorkspaces.Add(workspace);
                }
                else if (directoryName.StartsWith(sessionWorkspacePrefix))
                {
                    var workspace = workspaceFactory.RecoverWorkspace(directory);
                    sessionWorkspaces.Add(workspace);
                }
            }
        }

        /// <summary>
        /// Runs from the ProjectClosed handler; the list is cleared after every workspace is
        /// disposed, so a second close finds nothing to dispose again.
        /// </summary>
        private void DeleteProjectWorkspaces()
        {
            foreach (var directory in projectWorkspaces)
            {
                directory.Dispose();
            }

            projectWorkspaces.Clear();
        }

        /// <summary>
        /// Unlike project cleanup, this is not tied to an event and has to be called explicitly; it
        /// also clears its list after disposing.
        /// </summary>
        public void DeleteSessionWorkspaces()
        {
            foreach (var directory in sessionWorkspaces)
            {
                directory.Dispose();
            }

            sessionWorkspaces.Clear();
        }
    }
}

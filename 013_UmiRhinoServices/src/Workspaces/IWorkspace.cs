/*
 * A disposable workspace rooted at a path that takes copied files and saved text, each call
 * returning a string.
 */
using System;

namespace Umi.RhinoServices.Workspaces
{
    public interface IWorkspace : IDisposable
    {
        string RootPath { get; }

        string CopyFileInto(string localPath, string sourcePath, bool overwrite);

        string SaveText(string localPath, string text);
    }
}

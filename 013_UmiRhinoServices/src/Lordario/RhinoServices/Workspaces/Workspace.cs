/*
 * Manages a working directory through an IFileSystem abstraction. A workspace comes either from
 * CreateNew, which requires the directory to be absent and then creates it, or from Recover, which
 * requires it to exist already. Files are copied or written relative to the root, and disposal or
 * finalization deletes the whole directory tree.
 */
namespace Umi.RhinoServices.Workspaces;

using System;
using System.IO;
using Umi.RhinoServices.Facades;

internal class Workspace(IFileSystem fileSystem, string path) : IWorkspace
{
    readonly IFileSystem fileSystem = fileSystem;

    /// <summary>
    /// Throws instead of reusing an existing directory, since disposal would later delete whatever
    /// was already there.
    /// </summary>
    public static Workspace CreateNew(IFileSystem fileSystem, string path)
    {

        if (fileSystem.DirectoryExists(path))
        {
            throw new ArgumentException(
                $"A directory at '{path}' already exists, so a new workspace cannot be created there",
                nameof(path)
            );
        }

        fileSystem.CreateDirectory(path);
        return new Workspace(fileSystem, path);
    }

    public static Workspace Recover(IFileSystem fileSystem, string path)
    {

        if (!fileSystem.DirectoryExists(path))
        {
            throw new ArgumentException(
                $"Directory '{path}' does not exist, so no workspace there can be recovered",
                nameof(path)
            );
        }
        return new Workspace(fileSystem, path);
    }

    ~Workspace()
    {
        this.Dispose(false);
    }

    public string RootPath { get; } = path;

    /// <summary>
    /// Returns the combined path, e.g. root "ws" and "a.txt" give "ws/a.txt" on Unix; overwrite is
    /// passed straight to Copy.
    /// </summary>
    public string CopyFileInto(string localPath, string sourcePath, bool overwrite)
    {
        var path = Path.Combine(this.RootPath, localPath);
        this.fileSystem.Copy(sourcePath, path, overwrite);
        return path;
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    public string SaveText(string localPath, string text)
    {

        var path = Path.Combine(this.RootPath, localPath);
        this.fileSystem.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// The disposing flag is ignored, so Dispose and the finalizer both delete the root if it still
    /// exists, and a repeated call finds no directory and does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (this.fileSystem.DirectoryExists(this.RootPath))
        {
            try
            {
                this.fileSystem.DeleteDirectoryRecursive(this.RootPath);
            }
            catch { } // Recursive delete is not atomic, so if we fail here, data may be partially cleaned up.
                      // Failing to clean it up is not a problem.
        }
    }
}

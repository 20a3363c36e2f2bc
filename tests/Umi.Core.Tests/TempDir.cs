/*
 * Gives each test class instance a new random temp folder and deletes it recursively on Dispose.
 * Write creates any missing subfolders, so names such as "src/x" work.
 */
using System;
using System.IO;

/// <summary>
/// A fresh folder per test, removed afterwards.
/// </summary>
public abstract class TempDir : IDisposable
{
    protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    protected string Write(string name, string text) {
        var path = Path.Combine(Dir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    public void Dispose() => Directory.Delete(Dir, true);
}

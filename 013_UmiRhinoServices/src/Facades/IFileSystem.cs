/*
 * Puts file-system operations behind an interface. AuxiliaryFileStore uses its Copy, WriteAllText
 * and EnumerateFiles, but creates streams and deletes files through System.IO.File instead.
 */
using System.Collections.Generic;
using System.IO;

namespace Umi.RhinoServices.Facades
{
    internal interface IFileSystem
    {
        void Copy(string src, string dst, bool overwrite);

        FileStream Create(string path);

        void CreateDirectory(string path);

        void Delete(string path);

        void DeleteDirectoryRecursive(string path);

        bool DirectoryExists(string path);

        IEnumerable<string> EnumerateFiles(string path);

        bool FileExists(string path);

        FileStream OpenRead(string path);

        void WriteAllText(string path, string contents);
    }
}

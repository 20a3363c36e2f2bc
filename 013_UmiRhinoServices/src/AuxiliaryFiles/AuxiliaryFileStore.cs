/*
 * Stores auxiliary files in one root directory, combining each filename with that root. StoreFile
 * and StoreText write through the IFileSystem facade, call SetActiveDocModified, and return the
 * destination path. Stream creation and deletion call System.IO.File directly and leave the
 * document flag alone. GetFullPath only builds the path.
 */
using System.Collections.Generic;
using System.IO;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoServices.AuxiliaryFiles
{
    internal class AuxiliaryFileStore : IAuxiliaryFileStore
    {
        private readonly IActiveDocModifiedSetter activeDocModifiedSetter;
        private readonly IFileSystem fileSystem;
        private readonly string root;

        public AuxiliaryFileStore(IFileSystem fileSystem, string root, IActiveDocModifiedSetter activeDocModifiedSetter)
        {
            this.activeDocModifiedSetter = activeDocModifiedSetter;
            this.fileSystem = fileSystem;
            this.root = root;
        }

        internal IEnumerable<string> StoredFilePaths => fileSystem.EnumerateFiles(root);

        public Stream CreateNewFileStream(string filename)
        {
            return File.Create(Path.Combine(root, filename));
        }

        public void DeleteFile(string filename)
        {
            File.Delete(Path.Combine(root, filename));
        }

        public string GetFullPath(string filename)
        {
            return Path.Combine(root, filename);
        }

        public string StoreFile(string pathOnDisk)
        {
            // Only the file name of pathOnDisk is kept, and the copy overwrites. Example:
            // a/b/plan.csv lands at root/plan.csv, replacing any earlier plan.csv there.
            var dest = Path.Combine(root, Path.GetFileName(pathOnDisk));
            fileSystem.Copy(pathOnDisk, dest, true);
            activeDocModifiedSetter.SetActiveDocModified();
            return dest;
        }

        public string StoreText(string filename, string text)
        {
            var dest = Path.Combine(root, filename);
            fileSystem.WriteAllText(dest, text);
            activeDocModifiedSetter.SetActiveDocModified();
            return dest;
        }
    }
}

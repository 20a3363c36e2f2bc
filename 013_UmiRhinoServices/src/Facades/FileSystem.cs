/*
 * Wraps System.IO file and directory calls behind IFileSystem. Almost every member forwards
 * straight to File or Directory. The exception is recursive directory deletion, which walks the
 * tree itself and clears the read-only attribute on each entry before deleting it.
 */
namespace Umi.RhinoServices.Facades
{
    internal class FileSystem : IFileSystem
    {
        public void Copy(string source, string destination, bool overwrite) 
            => File.Copy(source, destination, overwrite);
        public FileStream Create(string path) => File.Create(path);
        public void CreateDirectory(string path) => Directory.CreateDirectory(path);
        public void Delete(string path) => File.Delete(path);
        public void DeleteDirectoryRecursive(string path) => DeleteFileSystemInfo(new DirectoryInfo(path));
        public bool DirectoryExists(string path) => Directory.Exists(path);
        public IEnumerable<string> EnumerateFiles(string path) => Directory.EnumerateFiles(path);
        public bool FileExists(string path) => File.Exists(path);
        public FileStream OpenRead(string path) => File.OpenRead(path);
        public void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);

        private void DeleteFileSystemInfo(FileSystemInfo fileSystemInfo)
        {
            if (fileSystemInfo is DirectoryInfo dirInfo)
            {
                foreach (var e in dirInfo.EnumerateFileSystemInfos())
                    DeleteFileSystemInfo(e);
            }

            // Deleting a read-only file fails, so the flag is cleared first. Children are removed
            // before their parent, because DirectoryInfo.Delete without arguments only succeeds on
            // an empty directory.
            fileSystemInfo.Attributes &= ~FileAttributes.ReadOnly;
            fileSystemInfo.Delete();
        }
    }
}

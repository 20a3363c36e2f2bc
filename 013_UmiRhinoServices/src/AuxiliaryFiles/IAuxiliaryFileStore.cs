using System.IO;

namespace Umi.RhinoServices.AuxiliaryFiles
{
    /// <summary>
    /// Provides a mechanism to create and interact with files of any type.
    /// Conceptually, these files are kept in some cache/store/etc.
    /// </summary>
    public interface IAuxiliaryFileStore
    {
        /// <summary>
        /// The filename is relative to the store.
        /// </summary>
        Stream CreateNewFileStream(string filename);

        void DeleteFile(string filename);

        string GetFullPath(string filename);

        /// <summary>
        /// Copies a file into the store and returns the stored path.
        /// </summary>
        string StoreFile(string pathOnDisk);

        string StoreText(string filename, string text);
    }
}

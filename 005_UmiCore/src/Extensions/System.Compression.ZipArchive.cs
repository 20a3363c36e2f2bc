/*
 * Adds entries to a ZipArchive from disk paths, whole directory trees, read-only files or
 * in-memory text. CreateEntryFromAny and CreateEntryFromDirectory call each other, so a directory
 * is walked recursively, with each level's files taken before its subdirectories.
 */
using System.IO.Compression;

namespace Umi.Core.Extensions
{
    public static class ZipArchiveExtensions
    {
        public static void CreateEntryFromAny(this ZipArchive archive, string sourceName, string entryName = "")
        {
            var fileName = Path.GetFileName(sourceName);
            // Chooses by file-system attribute, so a missing sourceName makes GetAttributes throw
            // instead of being skipped.
            if (File.GetAttributes(sourceName).HasFlag(FileAttributes.Directory))
            {
                CreateEntryFromDirectory(archive, sourceName, Path.Combine(entryName, fileName));
            }
            else
            {
                archive.CreateEntryFromFile(sourceName, Path.Combine(entryName, fileName), CompressionLevel.Optimal);
            }
        }

        public static void CreateEntryFromDirectory(this ZipArchive archive, string sourceDirName, string entryName = "")
        {
            // Both listings are taken before any entry is written, and files come before
            // subdirectories because of the Concat order.
            var paths = Directory.GetFiles(sourceDirName).Concat(Directory.GetDirectories(sourceDirName)).ToArray();

            archive.CreateEntry(Path.Combine(entryName, Path.GetFileName(sourceDirName)));

            foreach (var path in paths)
            {
                CreateEntryFromAny(archive, path, entryName);
            }
        }

        public static ZipArchiveEntry CreateEntryFromFileStripRO(this ZipArchive zip, string sourceFileName, string entryName)
        {
            var sourceFileInfo = new FileInfo(sourceFileName);
            var wasReadOnly = sourceFileInfo.IsReadOnly;
            try
            {
                // The read-only flag is cleared only while the entry is read, and finally restores
                // it even when CreateEntryFromFile throws.
                sourceFileInfo.IsReadOnly = false;
                return zip.CreateEntryFromFile(sourceFileName, entryName);
            }
            finally
            {
                sourceFileInfo.IsReadOnly = wasReadOnly;
            }
        }

        public static ZipArchiveEntry CreateEntryFromString(this ZipArchive zip, string contents, string entryName)
        {
            var entry = zip.CreateEntry(entryName);
            // Disposing the writer at method end flushes the text and closes the entry stream; in
            // Create mode only one entry stream may be open at a time.
            using var writer = new StreamWriter(entry.Open());
            writer.Write(contents);
            return entry;
        }
    }
}

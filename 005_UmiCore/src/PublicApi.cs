/*
 * Represents a project that is saved as a zip bundle and opened from an extracted workspace
 * directory. ExtractInto unzips a bundle, PopulateFrom scans the workspace to fill the document,
 * weather, template library, database and auxiliary paths, and Save writes those files back into a
 * new bundle. Auxiliary files sit under sdl-common in both layouts and are keyed by file name,
 * while the other files sit at the root.
 */
using System.IO.Compression;
using Umi.Core.Extensions;

namespace Umi.Core
{
    public class UmiProject
    {
        // The sqlite3 database file name in the bundle or extracted workspace.
        public const string DBName = "umi-db.sqlite3";

        // Used as a marker when saving an empty Template Library.
        public const string TemplateLibraryNameWithoutExtension = "template-library";

        // Specifies the name of the directory to find auxiliary files in the bundle and workspace.
        private const string AuxDirName = "sdl-common";

        // A list full paths for auxiliary files that will end up under the "sdl-common" directory.
        private List<string> auxiliaryFiles = new();

        // A seam for injecting different database interface implementations (or for testing)
        internal Func<string, IUmiDatabaseInterface> CreateDatabase { get; set; } = path => new UmiDatabaseInterface(path);

        public IEnumerable<string> AuxiliaryFiles => auxiliaryFiles;

        public IUmiDatabaseInterface? Database { get; set; }

        public string? RhinoDocPath { get; set; } = null;

        public string? TemplateLibraryPath { get; set; } = null;

        public string? WeatherFilePath { get; set; } = null;

        /// <summary>
        /// ExtractToDirectory does not overwrite, so extracting into a workspace that already holds
        /// one of the bundle's files throws.
        /// </summary>
        public static void ExtractInto(string workspacePath, string bundlePath)
        {
            if (bundlePath == null) throw new ArgumentNullException(nameof(bundlePath));
            if (workspacePath == null) throw new ArgumentNullException(nameof(workspacePath));

            if (!File.Exists(bundlePath))
            {
                throw new ArgumentException($"The bundle at {bundlePath} was not found.");
            }

            ZipFile.ExtractToDirectory(bundlePath, workspacePath);
        }

        /// <summary>
        /// Keeps at most one path per file name, compared case-sensitively: adding D:\b\x.txt after
        /// C:\a\x.txt replaces the earlier path. This is why SingleOrDefault never sees several
        /// matches.
        /// </summary>
        public void AddAuxiliaryFile(string path)
        {
            var existing = auxiliaryFiles.SingleOrDefault(other => Path.GetFileName(other) == Path.GetFileName(path));
            if (existing != null) auxiliaryFiles.Remove(existing);
            auxiliaryFiles.Add(path);
        }

        /// <summary>
        /// Matches on the file name only, so either a bare name or a path in any folder removes the
        /// entry.
        /// </summary>
        public bool RemoveAuxiliaryFile(string pathOrFilename)
        {
            var existing = auxiliaryFiles.SingleOrDefault(other => Path.GetFileName(other) == Path.GetFileName(pathOrFilename));
            if (existing != null) auxiliaryFiles.Remove(existing);
            return (existing != null);
        }

        public void Save(string bundlePath, IEnumerable<VirtualAuxiliaryEntry>? virtualAuxes = null)
        {
            if (Database == null)
            {
                throw new InvalidOperationException("A project with no database cannot be saved");
            }

            if (virtualAuxes == null)
            {
                virtualAuxes = Enumerable.Empty<VirtualAuxiliaryEntry>();
            }

            // Flush deletions to disk before we copy it out to the bundle
            Database.FlushDeletions();
            Database.Vacuum();

            // Save the zip to a temporary file before we replace the bundle, as the new bundle
            // may be the same as one of the inputs (sad).
            var tempBundlePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The finally block deletes the temporary zip, so a failure while building it leaves
            // the previous bundle untouched and no temp file behind.
            try
            {
                using (var zip = ZipFile.Open(tempBundlePath, ZipArchiveMode.Create))
                {
                    foreach (var path in AuxiliaryFiles)
                    {
                        // Only the file name is kept, so auxiliary files from different folders
                        // land side by side in sdl-common.
                        var entryPath = Path.Combine(AuxDirName, Path.GetFileName(path));
                        zip.CreateEntryFromFile(path, entryPath);
                    }

                    foreach (var entry in virtualAuxes)
                    {
                        var entryPath = Path.Combine(AuxDirName, entry.Name);
                        zip.CreateEntryFromString(entry.Content, entryPath);
                    }

                    // Root files are stored under their bare file name; only null, empty or
                    // whitespace paths are skipped, so a set path to a missing file makes the save
                    // throw.
                    void AddRootIfExists(string? path)
                    {
                        if (!String.IsNullOrWhiteSpace(path))
                        {
                            zip.CreateEntryFromFileStripRO(path, Path.GetFileName(path)!);
                        }
                    }

                    AddRootIfExists(RhinoDocPath);
                    AddRootIfExists(WeatherFilePath);
                    AddRootIfExists(TemplateLibraryPath);
                    AddRootIfExists(Database?.Path);
                }

                // Runs after the using block has disposed the zip, which is when its central
                // directory is written; copying earlier would give an incomplete archive.
                File.Copy(tempBundlePath, bundlePath, true);
            }
            finally
            {
                File.Delete(tempBundlePath);
            }
        }

        /// <summary>
        /// Failures go into warnings instead of being thrown, except for a null or missing
        /// workspace, and values already set on the project stay when the workspace lacks a
        /// matching file.
        /// </summary>
        public void PopulateFrom(string workspacePath, ICollection<string> warnings)
        {
            if (workspacePath == null) throw new ArgumentNullException(nameof(workspacePath));


            if (!Directory.Exists(workspacePath))
                throw new ArgumentException($"The workspace at {workspacePath} does not exist.", nameof(workspacePath));

            try
            {
                var xmlTemplateLibraryCandidate = (string?)null;

                // Only top-level files are scanned, and extensions compare case-sensitively, so
                // model.3DM is ignored; when two files share an extension, the one listed last
                // wins.
                foreach (var filePath in Directory.GetFiles(workspacePath))
                {
                    // A failure here, such as from CreateDatabase, becomes one warning, and
                    // scanning continues with the next file.
                    try
                    {
                        if (Path.GetExtension(filePath) == ".3dm")
                        {
                            RhinoDocPath = filePath;
                        }
                        else if (Path.GetExtension(filePath) == ".epw")
                        {
                            WeatherFilePath = filePath;
                        }
                        else if (Path.GetExtension(filePath) == ".json")
                        {
                            TemplateLibraryPath = filePath;
                        }
                        else if (Path.GetExtension(filePath) == ".xml")
                        {
                            xmlTemplateLibraryCandidate = filePath;
                        }
                        else if (Path.GetExtension(filePath) == ".sqlite3")
                        {
                            Database = CreateDatabase(filePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        warnings.Add(ex.Message);
                    }

                }

                // Choose a JSON template library over an XML one.
                TemplateLibraryPath ??= xmlTemplateLibraryCandidate;

                var auxDir = Path.Combine(workspacePath, AuxDirName);
                if (Directory.Exists(auxDir))
                {
                    foreach (var auxPath in Directory.EnumerateFiles(auxDir))
                    {
                        // Paths already held are kept, and a file here replaces one with the same
                        // name.
                        AddAuxiliaryFile(auxPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when listing the workspace or sdl-common fails; anything set before the
                // failure is kept.
                warnings.Add(ex.Message);
            }
        }
    }

    /// <summary>
    /// Text that Save writes into sdl-common under Name, with no file needed on disk.
    /// </summary>
    public class VirtualAuxiliaryEntry
    {
        public VirtualAuxiliaryEntry(string name, string content)
        {
            Content = content;
            Name = name;
        }

        public string Content { get; }

        public string Name { get; }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;

namespace Umi.RhinoMaster.RecentProjects
{
    /// <summary>
    /// Information about a single Rhino document that was recently opened by the user
    /// </summary>
    public class RecentProjectEntry
    {
        /// <summary>
        /// Create a new entry that has already been tested to make sure it exists
        /// </summary>
        /// <param name="name">The name of the project</param>
        /// <param name="path">The path to the Rhino document for the project</param>
        public RecentProjectEntry(string name, string path)
        {
            // No existence check happens here; empty names or paths are dropped by the
            // serializer's blank-entry filter when the list is read or written.
            Name = name;
            Path = path;
        }

        /// <summary>
        /// The name of the project
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The path to the Rhino document for the project
        /// </summary>
        public string Path { get; }
    }

    /// <summary>
    /// File format: UTF-8 text, two lines per entry, the name first and then the path.
    /// </summary>
    public class RecentProjectsSerializer : IRecentProjectsSerializer
    {
        public IEnumerable<RecentProjectEntry> Deserialize(Stream stream)
        {
            // Read with BOM detection so files saved with or without a BOM both load
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, bufferSize: 512, leaveOpen: true))
            {
                var entries = new List<RecentProjectEntry>();

                // There should be two lines for each project's data.
                // Some older versions of UMI would erroneously include an extra blank line at the end,
                // so we need to detect and handle it to maintain backwards compatibility.

                while (!reader.EndOfStream)
                {
                    // Every loop pass consumes a name line and a path line. For "A", "C:\a.3dm",
                    // "" the pair loads, and the trailing "" is read as a name with nothing after
                    // it, so it is dropped.
                    string? name = reader.ReadLine();

                    // Any final line without a following path line is discarded, blank or not.
                    if (reader.EndOfStream)
                    {
                        // Stop immediately to allow for the occasional final blank entry
                        break;
                    }

                    string? path = reader.ReadLine();

                    // ReadLine returns null only at end of stream, so this stops on a truncated
                    // file.
                    if (name is null || path is null)
                    {
                        // Stop if either line of the entry is missing
                        break;
                    }

                    var entry = new RecentProjectEntry(name, path);
                    // A blank pair is skipped but reading continues, so it doesn't cut off the
                    // entries after it.
                    if (!IsBlankEntry(entry))
                    {
                        entries.Add(entry);
                    }
                }

                return entries;
            }
        }

        public void Serialize(Stream stream, IEnumerable<RecentProjectEntry> entries)
        {
            // leaveOpen keeps the caller's stream alive; disposing the writer flushes it.
            // Encoding.UTF8 writes a BOM at the start of an empty stream, and the reader's BOM
            // detection strips it.
            using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8, bufferSize: 512, leaveOpen: true))
            {
                foreach (RecentProjectEntry entry in entries)
                {
                    // Null and blank entries are never written, so the file always holds complete
                    // pairs.
                    if (entry is not null && !IsBlankEntry(entry))
                    {
                        writer.WriteLine(entry.Name);
                        writer.WriteLine(entry.Path);
                    }
                }
            }
        }

        private bool IsBlankEntry(RecentProjectEntry entry)
        {
            return string.IsNullOrEmpty(entry.Name) || string.IsNullOrEmpty(entry.Path);
        }
    }

    /// <summary>
    /// The UMI implementation of process-specific recent project metadata retrieval, when the source
    /// of the metadata is independent of the current project.
    /// </summary>
    internal class RecentProjectsService : IRecentProjectsService
    {
        private readonly IRecentProjectsSerializer serializer;
        private readonly IRecentProjectsStreamProvider streamProvider;
        /// <summary>
        /// Null until the first access; after the one load, this list is the source of truth and
        /// the file is only rewritten, never reread.
        /// </summary>
        private List<RecentProjectEntry>? knownProjects;

        /// <summary>
        /// Create a new service that can fulfill information requests
        /// </summary>
        /// <param name="serializer">The serializer to split between file content and known projects</param>
        /// <param name="streamProvider">The object to use to get file access</param>
        public RecentProjectsService(
            IRecentProjectsSerializer serializer,
            IRecentProjectsStreamProvider streamProvider)
        {
            this.serializer = serializer;
            this.streamProvider = streamProvider;
        }

        /// <inheritdoc />
        public IEnumerable<RecentProjectEntry> CurrentlyKnownProjects
        {
            get
            {
                LoadIfNeeded();
                // Non-null here because LoadIfNeeded has just run.
                return knownProjects!;
            }
        }

        /// <inheritdoc />
        public void AddRecentProject(string name, string bundlePath)
        {
            // To ensure we have all of the data so far, load first
            LoadIfNeeded();

            // Remove old versions of the project
            int oldIndex = knownProjects!.FindIndex(p => p.Path == bundlePath);
            // Paths compare by exact ordinal string equality and only the first match is removed;
            // the new entry then goes to index 0, keeping the list most-recent-first.
            if (oldIndex >= 0)
            {
                knownProjects.RemoveAt(oldIndex);
            }

            // Add the new entry
            knownProjects.Insert(0, new RecentProjectEntry(name, bundlePath));

            // Save the update
            Save();
        }

        /// <inheritdoc />
        public void RemoveRecentProject(int index)
        {
            // Make sure we have all the data so far
            LoadIfNeeded();

            // Remove the targeted index
            if (index >= 0
                && index < knownProjects!.Count)
            {
                // An out-of-range index is ignored, but the list is still saved below.
                knownProjects!.RemoveAt(index);
            }

            Save();
        }

        private void Save()
        {
            // The serialization stream truncates the file, so the whole list is rewritten each
            // time.
            using (Stream stream = streamProvider.CreateSerializationStream())
            {
                serializer.Serialize(stream, knownProjects!);
            }
        }

        private void LoadIfNeeded()
        {
            if (knownProjects is null)
            {
                using (Stream stream = streamProvider.CreateDeserializationStream())
                {
                    // Copied into a list of our own so later inserts and removals can mutate it
                    // after the stream is closed.
                    knownProjects = serializer.Deserialize(stream).ToList();
                }
            }
        }
    }

    /// <summary>
    /// A default implementation of <see cref="IRecentProjectsStreamProvider"/>
    /// that uses <see cref="IsolatedStorageFileStream"/>s in a known specific file name
    /// </summary>
    class RecentProjectsStreamProvider : IRecentProjectsStreamProvider
    {
        private readonly string filename;

        /// <summary>
        /// Create a new provider
        /// </summary>
        /// <param name="filename">The filename to save and load information with</param>
        public RecentProjectsStreamProvider(string filename)
        {
            this.filename = filename;
        }

        /// <inheritdoc />
        public Stream CreateDeserializationStream()
        {
            // Always open as User-Assembly with unspecified types
            IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);

            // OpenOrCreate makes a first run with no file yield an empty list instead of an
            // exception.
            return new IsolatedStorageFileStream(filename, FileMode.OpenOrCreate, store);
        }

        /// <inheritdoc />
        public Stream CreateSerializationStream()
        {
            // Always open as User-Assembly with unspecific type
            IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);

            // FileMode.Create truncates, so a shorter list leaves no stale trailing lines. Reads
            // and writes must use the same store scope or they would see different files.
            return new IsolatedStorageFileStream(filename, FileMode.Create, store);
        }
    }
}

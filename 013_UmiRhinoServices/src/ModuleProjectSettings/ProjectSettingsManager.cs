/*
 * Loads, holds and saves per-module project settings objects, one per settings type, each stored
 * through its handler as a file in the given directory. The constructor first drops every handler
 * whose filename or settings type is shared with another handler and reports those collisions in
 * the Duplicate properties. It then loads each remaining handler's file, falling back to the
 * handler's default. Set and Save write the file and mark the active document modified. SaveAll
 * logs failures to the Rhino command line instead of throwing.
 */
using Umi.RhinoServices.Facades;

namespace Umi.RhinoServices.ModuleProjectSettings
{
    public class ProjectSettingsManager
    {
        internal ProjectSettingsManager(IFileSystem fileSystem, IRhinoFacade rhino, IReadOnlyCollection<IModuleProjectSettingsHandler> handlers, string directory)
        {
            this.directory = directory ?? throw new ArgumentNullException(nameof(directory));
            this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            this.rhino = rhino ?? throw new ArgumentNullException(nameof(rhino));
            // Every member of a colliding group is dropped, not all but one. For example, two
            // handlers that both use "energy.json" both end up unregistered. Filename comparison
            // is case-sensitive.
            DuplicateFilenames = handlers.GroupBy(h => h.FilenameInBundle)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key).ToArray();
            DuplicateSettingsTypes = handlers.GroupBy(h => h.SettingsObjectType)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToArray();

            // After this filtering the settings types are unique, so ToDictionary cannot meet a
            // duplicate key.
            validHandlers = handlers.Where(h => !DuplicateFilenames.Contains(h.FilenameInBundle))
                                    .Where(h => !DuplicateSettingsTypes.Contains(h.SettingsObjectType))
                                    .ToDictionary(h => h.SettingsObjectType);

            foreach (var (t, h) in validHandlers.Select(p => (p.Key, p.Value)))
            {
                // Any failure while opening or deserializing falls back to the handler's default.
                // So once the constructor returns, every valid handler has an entry in settings.
                try
                {
                    var filepath = Path.Combine(directory, h.FilenameInBundle);
                    if (fileSystem.FileExists(filepath))
                    {
                        using var fileStream = fileSystem.OpenRead(filepath);
                        settings.Add(t, h.Deserialize(fileStream));
                    }
                    else
                    {
                        settings.Add(t, h.CreateDefault());
                    }
                }
                catch
                {
                    settings.Add(t, h.CreateDefault());
                }
            }
        }

        public IReadOnlyCollection<string> DuplicateFilenames { get; }
        public IReadOnlyCollection<Type> DuplicateSettingsTypes { get; }
        /// <summary>
        /// Lookup is by exact type, so asking for a base class or an interface of a registered type
        /// throws.
        /// </summary>
        public T Get<T>() => settings.TryGetValue(typeof(T), out var obj)
            ? (T)obj
            : throw new ArgumentException("No registration for settings type " + typeof(T).Name);

        public void Save<T>() => Save(typeof(T));

        public void Set<T>(T newSettings)
        {
            if (settings.ContainsKey(typeof(T)))
            {
                // The new value is stored before the write, so if Save throws, the in-memory value
                // has still changed.
                settings[typeof(T)] = newSettings;
                this.Save<T>();
            }
            else
            {
                throw new ArgumentException("No registration for settings type " + typeof(T).Name);
            }

        }

        internal void SaveAll()
        {
            // These keys match validHandlers' keys, so the private Save finds a handler for each.
            // Catching per type lets one failed write leave the others unaffected.
            foreach (var t in settings.Keys)
            {
                try
                {
                    Save(t);
                }
                catch (Exception ex)
                {
                    rhino.WriteLine("UMI error: Could not save module settings (" + ex.Message + ")");
                }
            }
        }

        private void Save(Type t)
        {
            if (validHandlers.TryGetValue(t, out var handler))
            {
                var path = Path.Combine(directory, handler.FilenameInBundle);
                using (var fs = fileSystem.Create(path))
                {
                    handler.Serialize(settings[t], fs);
                }
                // Reached only after serialization finishes and the stream is closed, so a write
                // that throws does not mark the document modified.
                rhino.SetActiveDocModified();
            }
            else
            {
                throw new ArgumentException("No registration for settings type " + t.Name);
            }
        }

        private readonly string directory;
        private readonly Dictionary<Type, IModuleProjectSettingsHandler> validHandlers;
        private readonly Dictionary<Type, object> settings = new();
        private readonly IFileSystem fileSystem;
        private readonly IRhinoFacade rhino;
    }
}

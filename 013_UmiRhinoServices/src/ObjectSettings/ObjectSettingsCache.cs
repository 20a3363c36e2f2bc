/*
 * Keeps the per-object settings of one type in memory, keyed by object GUID and seeded from the
 * database at construction. Entries are created lazily with attribute defaults, either on request
 * or, when All is asked to, for every building in the store that has none yet. Nothing reaches the
 * database until a FlushToDatabase call writes the cached values back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Umi.Core;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.ObjectSettings
{
    public class ObjectSettingsCache<TSettings> : IMutableObjectSettingsCache<TSettings>
        where TSettings : SettingsObject, new()
    {
        private readonly ConcurrentDictionary<Guid, TSettings> cache;
        private readonly BuildingStore buildingStore;
        private readonly IUmiDatabaseInterface database;

        IEnumerable<TSettings> IObjectSettingsCache<TSettings>.All => All(false);

        internal ObjectSettingsCache(IUmiDatabaseInterface database, BuildingStore buildingStore)
        {
            this.buildingStore = buildingStore;
            this.database = database;

            // Guid.Parse throws on a stored Id that is not a GUID, and ToDictionary throws on two
            // stored settings with the same Id; either one aborts construction.
            cache = new ConcurrentDictionary<Guid, TSettings>(
                database.GetSettings<TSettings>()
                    .ToDictionary(s => Guid.Parse(s.Id)));
        }

        public IEnumerable<TSettings> All(bool createMissing = true)
        {
            if (createMissing)
            {
                foreach (var id in buildingStore.All
                    .Select(b => b.Id)
                    .Except(cache.Keys)) // for Sets, Except yields the members in the first that aren't in the second
                {
                    GetOrCreate(id);
                }
            }
            return cache.Values;
        }

        public void FlushToDatabase()
            => database.StoreSettings(cache.Values);

        public void FlushToDatabase(IEnumerable<Guid> objectIds)
        {
            // Ids with no cache entry are skipped, and an id listed twice sends its settings
            // twice.
            var mappedObjects = cache.Join(
                objectIds, s => s.Key, id => id, (kvp, _) => kvp.Value);
            database.StoreSettings(mappedObjects);
        }

        public TSettings GetOrCreate(Guid id)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentException("Cannot get or create settings for an empty object ID", nameof(id));
            }
            // Under contention GetOrAdd may run CreateDefault more than once, but only one result
            // is stored and returned to every caller.
            return cache.GetOrAdd(id, CreateDefault);
        }

        public TSettings TryGet(Guid id)
            => cache.TryGetValue(id, out var output) ? output : default;

        private TSettings CreateDefault(Guid id)
        {
            var output = new TSettings() { Id = id.ToString() };

            // Only UmiSetting properties with a DefaultValueAttribute are filled; the rest keep
            // whatever the parameterless constructor gave them.
            var settingsWithDefaults = typeof(TSettings).GetProperties()
                .Where(p => Attribute.IsDefined(p, typeof(UmiSettingAttribute)))
                .Select(p => new { Property = p, Default = p.GetCustomAttribute<DefaultValueAttribute>() })
                .Where(x => x.Default != null);

            foreach (var setting in settingsWithDefaults)
            {
                setting.Property.SetValue(output, setting.Default.Value);
            }

            return output;
        }
    }
}

/*
 * Owns one shared mutable settings cache per settings type for a given database and building
 * store, and flushes all of them together.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Umi.Core;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.ObjectSettings
{
    class ObjectSettingsCacheSet
    {
        private readonly ConcurrentDictionary<Type, IMutableObjectSettingsCache> mutableCaches
            = new ConcurrentDictionary<Type, IMutableObjectSettingsCache>();
        private readonly BuildingStore buildingStore;
        private readonly IUmiDatabaseInterface database;

        public ObjectSettingsCacheSet(IUmiDatabaseInterface database, BuildingStore buildingStore)
        {
            this.buildingStore = buildingStore;
            this.database = database;
        }

        /// <summary>
        /// Flush all cache data to the given database.
        /// This flushes only caches we own and use from within this assembly.
        /// If anyone has acquired their own cache, they're responsible for flushing that.
        /// (Hence the snapshot method.)
        /// </summary>
        public void FlushAll()
        {
            foreach (var cache in mutableCaches.Values)
            {
                cache.FlushToDatabase();
            }
        }

        public void FlushAll(IReadOnlyCollection<Guid> objectIds)
        {
            foreach (var cache in mutableCaches.Values)
            {
                cache.FlushToDatabase(objectIds);
            }
        }

        public IMutableObjectSettingsCache<TSettings> GetMutableCache<TSettings>()
            where TSettings : SettingsObject, new()
        {
            // No type other than CommonBuildingSettings may reuse one of its UmiSetting property
            // names, so the common building values live in that type's cache alone.
            if (typeof(TSettings) != typeof(CommonBuildingSettings) && 
                CommonBuildingSettings.SharedCommonUmiPropertyNames<TSettings>().Any())
            {
                throw new ArgumentException($"Type {typeof(TSettings).Name} has common UMI building properties");
            }
            // This GetOrAdd overload takes a value, so a new cache, which loads from the database,
            // is built on every call even when one is already stored; the surplus one is dropped.
            return (IMutableObjectSettingsCache<TSettings>)mutableCaches
                .GetOrAdd(typeof(TSettings), new ObjectSettingsCache<TSettings>(database, buildingStore));
        }

        public IObjectSettingsCache<TSettings> GetSnapshot<TSettings>()
            where TSettings : SettingsObject, new()
        {
            // Flushing first lets the new, unregistered cache load the current in-memory values.
            // Because it is never added to mutableCaches, FlushAll never writes it.
            FlushAll();
            return new ObjectSettingsCache<TSettings>(database, buildingStore);
        }
    }
}

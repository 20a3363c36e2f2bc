/*
 * Contract for the project's data store, covering reading and writing objects, series and
 * settings, deleting and undeleting, and compacting. UmiProject.Save calls FlushDeletions and then
 * Vacuum before zipping the file named by Path. Implementations must therefore leave that file
 * complete after those two calls.
 */
using System;
using System.Collections.Generic;

namespace Umi.Core
{
    public interface IUmiDatabaseInterface
    {
        public event EventHandler<DatabaseUpdateEventArgs>? DatabaseUpdated;
        public string Path { get; }
        public bool SupportsUndeletion { get; }
        public void ClearAllDataTables();
        public long DeleteObjects(IEnumerable<string> objectIds);
        public long DeleteSeries(IEnumerable<string> seriesNames);
        public void FlushDeletions();
        public IEnumerable<string> GetAllObjectIds();
        public IEnumerable<string> GetAllSeriesNames();
        /// <summary>
        /// The generic overloads mirror these four but return any IUmiObject type with a
        /// parameterless constructor, as the new() constraint requires.
        /// </summary>
        public IList<UmiObject> GetObjects();
        public IList<UmiObject> GetObjects(IEnumerable<string> metricNames);
        public IList<UmiObject> GetObjects(string metricName, IEnumerable<string> objectIds);
        public IList<UmiObject> GetObjects(IEnumerable<string> metricNames, IEnumerable<string> objectIds);
        public IList<ObjectT> GetObjects<ObjectT>() where ObjectT : IUmiObject, new();
        public IList<ObjectT> GetObjects<ObjectT>(IEnumerable<string> metricNames) where ObjectT : IUmiObject, new();
        public IList<ObjectT> GetObjects<ObjectT>(string metricName, IEnumerable<string> objectIds) where ObjectT : IUmiObject, new();
        public IList<ObjectT> GetObjects<ObjectT>(IEnumerable<string> metricNames, IEnumerable<string> objectIds) where ObjectT : IUmiObject, new();
        /// <summary>
        /// Settings come either typed, as SettingsObject subclasses with parameterless
        /// constructors, or as RawSetting values, and each form has a matching store method.
        /// </summary>
        public IEnumerable<SettingsT> GetSettings<SettingsT>() where SettingsT : SettingsObject, new();
        public IEnumerable<RawSetting> GetRawSettings();
        public void MigrateNamespacedSeries(IEnumerable<NamespacedSeriesMigrationData> data);
        public void StoreData(ICollection<IUmiObject> data);
        public void StoreRawSettings(IEnumerable<RawSetting> settings);
        public void StoreSettings(IEnumerable<SettingsObject> settings);
        public long UndeleteObjects(IEnumerable<string> objectIds);
        public void Vacuum();


        ///////
        /// Deprecated Legacy APIs
        ///////


        [Obsolete("Settings keys have been deprecated")]
        public ISet<string> GetAllSettingsKeys();
        /// <summary>
        /// Because of Obsolete, each call to these keyed overloads compiles with a warning, and the
        /// key-free overloads above take their place.
        /// </summary>
        [Obsolete("Settings keys are deprecated and will be ignored - use the overload without one")]
        public IEnumerable<SettingsT> GetSettings<SettingsT>(string key) where SettingsT : SettingsObject, new();
        [Obsolete("Settings keys have been deprecated - use the overload without one")]
        IEnumerable<RawSetting> GetRawSettings(string key);
        [Obsolete("Settings keys are deprecated and will be ignored - use the overload without one")]
        public void StoreRawSettings(string key, IEnumerable<RawSetting> settings);
        [Obsolete("Settings keys are deprecated and will be ignored - use the overload without one")]
        public void StoreSettings(string key, IEnumerable<SettingsObject> settings);
    }
}

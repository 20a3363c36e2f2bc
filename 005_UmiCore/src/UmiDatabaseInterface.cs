/*
 * Reads and writes UMI objects, their data series and their settings in a SQLite file, opening a
 * new connection for every call through Run. Deleting an object only queues its id in
 * pendingDeletions; object and settings reads leave queued ids out, and FlushDeletions later
 * removes those rows from the file. Stores, clears, migrations, series deletions and queue changes
 * raise DatabaseUpdated once they finish, while reads, FlushDeletions and Vacuum raise nothing.
 * Settings are moved between UmiSetting-marked properties and raw name and value rows by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Umi.Core
{
    /// <summary>
    /// Opens a connection for each call. Deleted objects wait in a queue, hidden from reads, until
    /// FlushDeletions removes them from the file; UndeleteObjects takes them back before that.
    /// </summary>
    public class UmiDatabaseInterface : IUmiDatabaseInterface
    {
        private const string dummyModuleName = "umi";
        private const string dummyKey = "umi";
        private static readonly DatabaseBinder binder = new DatabaseBinder();
        /// <summary>
        /// A set, so an id queued twice has one entry, and the results of Add and Remove show
        /// whether anything changed.
        /// </summary>
        private readonly HashSet<string> pendingDeletions = new HashSet<string>();
        private readonly string connectionString;

        public UmiDatabaseInterface(string sqlitePath) {
            Path = sqlitePath;
            connectionString = new SQLiteConnectionStringBuilder { DataSource = sqlitePath }.ConnectionString;
            // The check comes before Run because opening the connection creates a missing file; a
            // new file is initialised and an existing one is only counted.
            var exists = File.Exists(sqlitePath);
            // Reading an existing file once makes one that is not an UMI database fail here.
            Run(conn => { if (exists) DatabaseOperations.ObjectCount(conn); else DatabaseOperations.Init(conn); });
        }

        public event EventHandler<DatabaseUpdateEventArgs>? DatabaseUpdated;

        public string Path { get; }

        public bool SupportsUndeletion => true;

        public void ClearAllDataTables() => Update(DatabaseOperations.ClearAllDataTables);

        public long DeleteObjects(IEnumerable<string> objectIds) {
            // Count keeps only the ids that Add newly queued: if a is already queued, deleting a,
            // b, a counts only b and returns 1.
            long count = objectIds.Count(pendingDeletions.Add);
            // Raised even when nothing new was queued.
            Updated();
            return count;
        }

        public long DeleteSeries(IEnumerable<string> seriesNames) {
            var count = Run(conn => DatabaseOperations.DeleteSeries(conn, seriesNames));
            Updated();
            return count;
        }

        /// <summary>
        /// Raises no update: reads already left the queued objects out.
        /// </summary>
        public void FlushDeletions() {
            Run(conn => DatabaseOperations.DeleteObjects(conn, pendingDeletions));
            // The queue is cleared only after the removal returns, so if it throws, the ids stay
            // queued and stay hidden from reads.
            pendingDeletions.Clear();
        }

        public IEnumerable<string> GetAllObjectIds() => Live(Run(DatabaseOperations.GetAllObjectIds));

        /// <summary>
        /// Series names are not filtered by the deletion queue.
        /// </summary>
        public IEnumerable<string> GetAllSeriesNames() => Run(DatabaseOperations.GetAllSeriesNames);

        public IList<UmiObject> GetObjects() => GetObjects<UmiObject>();

        public IList<UmiObject> GetObjects(IEnumerable<string> metricNames) => GetObjects<UmiObject>(metricNames);

        public IList<UmiObject> GetObjects(string metricName, IEnumerable<string> objectIds) => GetObjects<UmiObject>(metricName, objectIds);

        public IList<UmiObject> GetObjects(IEnumerable<string> metricNames, IEnumerable<string> objectIds) => GetObjects<UmiObject>(metricNames, objectIds);

        public IList<ObjectT> GetObjects<ObjectT>() where ObjectT : IUmiObject, new()
            => GetObjects<ObjectT>(GetAllSeriesNames(), GetAllObjectIds());

        public IList<ObjectT> GetObjects<ObjectT>(IEnumerable<string> metricNames) where ObjectT : IUmiObject, new()
            => GetObjects<ObjectT>(metricNames, GetAllObjectIds());

        public IList<ObjectT> GetObjects<ObjectT>(string metricName, IEnumerable<string> objectIds) where ObjectT : IUmiObject, new()
            => GetObjects<ObjectT>(new[] { metricName }, objectIds);

        /// <summary>
        /// Live also filters the ids the caller passes, so a queued object is left out even when it
        /// is asked for by id.
        /// </summary>
        public IList<ObjectT> GetObjects<ObjectT>(IEnumerable<string> metricNames, IEnumerable<string> objectIds) where ObjectT : IUmiObject, new()
            => Run(conn => DatabaseOperations.GetObjects<ObjectT>(conn, metricNames, Live(objectIds)));

        /// <summary>
        /// One object per id that has any of SettingsT's [UmiSetting] properties; the binder converts
        /// each stored value to its property's type.
        /// </summary>
        public IEnumerable<SettingsT> GetSettings<SettingsT>() where SettingsT : SettingsObject, new() {
            var properties = typeof(SettingsT).GetProperties()
                .Where(p => Attribute.IsDefined(p, typeof(UmiSettingAttribute)))
                .ToDictionary(p => p.Name);
            // Settings whose name matches no marked property are dropped before grouping, so an id
            // with only such settings yields no object; each remaining group gives one new
            // SettingsT whose Id is the group key.
            return GetRawSettings()
                .Where(s => properties.ContainsKey(s.Name))
                .GroupBy(s => s.ObjectId)
                .Select(g => {
                    var settings = new SettingsT { Id = g.Key };
                    foreach (var s in g) {
                        // SetValue passes the stored value to the binder, with the invariant
                        // culture, to convert.
                        properties[s.Name].SetValue(settings, s.Value, BindingFlags.Default, binder, null, CultureInfo.InvariantCulture);
                    }
                    return settings;
                })
                .ToList();
        }

        /// <summary>
        /// ToList fixes the filtered list now, against the queue as it stands at this call.
        /// </summary>
        public IEnumerable<RawSetting> GetRawSettings()
            => Run(DatabaseOperations.GetRawSettings).Where(s => !pendingDeletions.Contains(s.ObjectId)).ToList();

        public void MigrateNamespacedSeries(IEnumerable<NamespacedSeriesMigrationData> data)
            => Update(conn => DatabaseOperations.MigrateNamespacedSeries(conn, dummyModuleName, data));

        public void StoreData(ICollection<IUmiObject> data) => Update(conn => DatabaseOperations.StoreData(conn, dummyModuleName, data));

        public void StoreRawSettings(IEnumerable<RawSetting> settings)
            => Update(conn => DatabaseOperations.StoreRawSettings(conn, dummyKey, settings));

        /// <summary>
        /// A null value removes the stored setting: the settings tables hold no nulls.
        /// </summary>
        public void StoreSettings(IEnumerable<SettingsObject> settings) {
            // Each marked property of each object's runtime type becomes one raw setting, with
            // IsNumeric taken from the attribute and the value read as it is now.
            StoreRawSettings(settings.SelectMany(s => s.GetType().GetProperties()
                .Select(p => (p, attribute: p.GetCustomAttribute<UmiSettingAttribute>(), value: p.GetValue(s)))
                .Where(x => x.attribute != null)
                .Select(x => new RawSetting { ObjectId = s.Id, Name = x.p.Name, Value = x.value, IsNumeric = x.attribute.IsNumeric }))
                .ToList());
        }

        public long UndeleteObjects(IEnumerable<string> objectIds) {
            // Only ids that were queued are counted; any other id changes nothing.
            long count = objectIds.Count(pendingDeletions.Remove);
            Updated();
            return count;
        }

        /// <summary>
        /// Compacts the file without raising DatabaseUpdated.
        /// </summary>
        public void Vacuum() => Run(DatabaseOperations.Vacuum);

        [Obsolete("Settings keys have been deprecated")]
        public ISet<string> GetAllSettingsKeys() => Run(DatabaseOperations.GetAllSettingsKeys, open: false);

        [Obsolete("Settings keys are deprecated and will be ignored - use the overload without one")]
        public IEnumerable<SettingsT> GetSettings<SettingsT>(string key) where SettingsT : SettingsObject, new() => GetSettings<SettingsT>();

        [Obsolete("Settings keys have been deprecated - use the overload without one")]
        public IEnumerable<RawSetting> GetRawSettings(string key) => GetRawSettings();

        [Obsolete("Settings keys are deprecated and will be ignored - use the overload without one")]
        public void StoreRawSettings(string key, IEnumerable<RawSetting> settings) => StoreRawSettings(settings);

        [Obsolete("Settings keys are deprecated and will be ignored - use the overload without one")]
        public void StoreSettings(string key, IEnumerable<SettingsObject> settings) => StoreSettings(settings);

        /// <summary>
        /// Materialised, so the result reflects the queue at the moment of the call.
        /// </summary>
        private List<string> Live(IEnumerable<string> objectIds) => objectIds.Where(id => !pendingDeletions.Contains(id)).ToList();

        /// <summary>
        /// GetAllSettingsKeys opens its connection itself, so it is handed a closed one. Foreign
        /// keys are switched on so that a deleted series takes its data points with it (the
        /// connection string's "Foreign Keys" is not applied by this SQLite package).
        /// </summary>
        private T Run<T>(Func<SQLiteConnection, T> operation, bool open = true) {
            using (var conn = new SQLiteConnection(connectionString)) {
                if (open) {
                    conn.Open();
                    using (var cmd = new SQLiteCommand("PRAGMA foreign_keys = ON", conn)) {
                        cmd.ExecuteNonQuery();
                    }
                }
                // The connection is disposed once the operation returns, so whatever it returns
                // must already be read out.
                return operation(conn);
            }
        }

        /// <summary>
        /// Wraps the action as a function returning 0 so it shares the same connection handling.
        /// </summary>
        private void Run(Action<SQLiteConnection> operation) => Run(conn => { operation(conn); return 0; });

        private void Update(Action<SQLiteConnection> operation) {
            Run(operation);
            // Raised only after the operation returns; an exception skips it.
            Updated();
        }

        private void Updated() => DatabaseUpdated?.Invoke(this, new DatabaseUpdateEventArgs(this));
    }
}

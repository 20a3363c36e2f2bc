/*
 * Static SQLite routines that create the schema, write objects' data series and per-object
 * settings, read them back, and delete them, each taking the connection as a parameter. StoreData
 * and StoreRawSettings run inside their own transaction. They share parameter objects across
 * several prepared commands, so assigning one parameter's Value retargets every command holding
 * it. Object ids are strings that link series, both settings tables and object_name_assignment.
 * GetObjects rebuilds objects by grouping series rows on that id and reading each series' points
 * in index order. Deleting objects also prunes name assignments that nothing references any more,
 * and StoreData ends by removing series whose names collide with ones stored under the given
 * module name.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Umi.Core
{
    /// <summary>
    /// Database operations are static and stateless and take connections as parameters.
    /// The structure of the database is as follows:
    ///
    /// <![CDATA[ +------------------ series --------------------+
    /// | id | name | module | object_id | units | resolution |
    /// +--------------------------------------------------------]]>
    ///
    /// id is an integer uniquely identifying a series. The resolution column can be null, but must be a string if present e.g. 'hourly','daily','annual', etc.
    /// 
    /// 
    /// There are two different settings tables. 
    /// Plottable settings, which are intended to be displayed in graphs:
    /// <![CDATA[ +-------- plottable_setting ---------+
    /// | key | object_id | name | value |
    /// +------------------------------]]>
    ///
    /// Non-plottable settings:
    /// <![CDATA[ +-------- nonplottable_setting ---------+
    /// | key | object_id | name | value |
    /// +------------------------------]]>
    ///
    /// The data points themselves are stored in the data point table, which is structured as follows:
    /// <![CDATA[+------------------ data_point -------------------------+
    /// | series_id | index_in_series | value |
    /// +------------------------------------------------------------------]]>
    ///
    /// The series_id is a foreign key to the series table, and indexes those rows in the series table.
    /// </summary>
    internal static class DatabaseOperations
    {
        /// <summary>
        /// Only the series and data_point rows are emptied. Both settings tables and
        /// object_name_assignment keep their contents.
        /// </summary>
        public static void ClearAllDataTables(SQLiteConnection conn) {
            ExecuteNonQuery("DELETE FROM series", conn);
            ExecuteNonQuery("DELETE FROM data_point", conn);
        }

        /// <summary>
        /// Returns how many distinct object ids vanished from series: the count before minus the
        /// count after. With five objects stored and ids A, B and Z requested, where Z is absent,
        /// the result is 5 - 3 = 2. A null argument throws, and an empty one returns 0 without
        /// touching the database.
        /// </summary>
        public static long DeleteObjects(SQLiteConnection conn, IEnumerable<string> objectIds) {
            if (objectIds == null) {
                throw new System.ArgumentNullException(nameof(objectIds));
            }

            if (!objectIds.Any()) {
                return 0;
            }

            var sqlCount = "SELECT COUNT (DISTINCT object_id) FROM series";
            // Each id becomes its own bound parameter, @id0, @id1 and so on. Their names are
            // joined into the IN lists, so the values are never spliced into the SQL text.
            var idParams = BuildListParameters("id", objectIds);
            var idList = string.Join(", ", idParams.Select(p => p.ParameterName));
            var sqlDeleteSeries = "DELETE FROM series WHERE object_id IN (" + idList + ")";
            var sqlDeletePlottable = "DELETE FROM plottable_setting WHERE object_id IN (" + idList + ")";
            var sqlDeleteNonplottable = "DELETE FROM nonplottable_setting WHERE object_id IN (" + idList + ")";

            var countBefore = (long)ExecuteScalar(sqlCount, conn);

            ExecuteNonQuery(sqlDeleteSeries, conn, idParams);
            ExecuteNonQuery(sqlDeletePlottable, conn, idParams);
            ExecuteNonQuery(sqlDeleteNonplottable, conn, idParams);

            // This runs after all three deletes, so a name assignment survives only if its id
            // still appears in series or in a settings table.
            PruneOrphanedNames(conn);

            var countAfter = (long)ExecuteScalar(sqlCount, conn);

            return countBefore - countAfter;
        }

        /// <summary>
        /// Matches by series name alone, across every object and module, and returns the number of
        /// series rows removed. A name stored for three objects yields 3. Null throws, and empty
        /// returns 0.
        /// </summary>
        public static long DeleteSeries(SQLiteConnection conn, IEnumerable<string> seriesNames) {
            if (seriesNames == null) {
                throw new System.ArgumentNullException(nameof(seriesNames));
            }

            if (!seriesNames.Any()) {
                return 0;
            }

            var sqlCount = "SELECT count(*) FROM series";
            var seriesParams = BuildListParameters("name", seriesNames);
            var seriesList = string.Join(", ", seriesParams.Select(p => p.ParameterName));
            var sqlDelete = "DELETE FROM series WHERE name IN (" + seriesList + ")";

            var countBefore = (long)ExecuteScalar(sqlCount, conn);

            ExecuteNonQuery(sqlDelete, conn, seriesParams);

            var countAfter = (long)ExecuteScalar(sqlCount, conn);
            return countBefore - countAfter;
        }

        public static List<string> GetAllSeriesNames(SQLiteConnection conn) {
            var sql = "SELECT DISTINCT name FROM series";
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader()) {
                var ret = new List<string>();
                while (reader.Read()) {
                    ret.Add((string)reader["name"]);
                }

                return ret;
            }
        }

        /// <summary>
        /// Only ids that own at least one series are listed. An object known only through its
        /// settings is not returned.
        /// </summary>
        public static List<string> GetAllObjectIds(SQLiteConnection conn) {
            var sql = "SELECT DISTINCT object_id FROM series";
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader()) {
                var ret = new List<string>();
                while (reader.Read()) {
                    ret.Add((string)reader["object_id"]);
                }

                return ret;
            }
        }

        /// <summary>
        /// Merges the keys of both settings tables. The HashSet drops a key that occurs in both.
        /// </summary>
        public static HashSet<string> GetAllSettingsKeys(SQLiteConnection conn) {
            var ret = new HashSet<string>();

            var plottableSQL = "SELECT DISTINCT key FROM plottable_setting";
            var nonPlottableSQL = "SELECT DISTINCT key FROM nonplottable_setting";

            conn.Open();

            using (var cmd = new SQLiteCommand(plottableSQL, conn))
            using (var reader = cmd.ExecuteReader()) {
                while (reader.Read()) {
                    ret.Add((string)reader["key"]);
                }
            }

            using (var cmd = new SQLiteCommand(nonPlottableSQL, conn))
            using (var reader = cmd.ExecuteReader()) {
                while (reader.Read()) {
                    ret.Add((string)reader["key"]);
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds one ObjectT per object id that has at least one series whose name is in
        /// metricNames. Requested ids with no matching series are simply absent from the result.
        /// Null lists throw, and an empty list of either kind returns an empty list.
        /// </summary>
        public static List<ObjectT> GetObjects<ObjectT>(
            SQLiteConnection conn, IEnumerable<string> metricNames, IEnumerable<string> objectIds) where ObjectT : IUmiObject, new() {
            if (metricNames == null) {
                throw new System.ArgumentNullException(nameof(metricNames));
            }
            if (objectIds == null) {
                throw new System.ArgumentNullException(nameof(objectIds));
            }

            if (!objectIds.Any() || !metricNames.Any()) {
                return new List<ObjectT>();
            }

            var nameParams = BuildListParameters("name", metricNames);
            var idParams = BuildListParameters("id", objectIds);
            System.Func<IEnumerable<SQLiteParameter>, string> buildList =
                seq => string.Join(", ", seq.Select(p => p.ParameterName));

            // The @names and @ids placeholders are replaced by the generated parameter list, so
            // two names become "@name0, @name1". The WHERE clause filters on the column aliases.
            // The LEFT JOIN keeps objects that have no name assignment, giving them a null
            // object_name.
            var sql = @"SELECT series.id                   AS series_id,
                                                   series.name                 AS series_name,
                                                   series.object_id            AS object_id,
                                                   object_name_assignment.name AS object_name,
                                                   series.units,
                                                   series.resolution
                                             FROM  series
                                                   LEFT JOIN object_name_assignment
                                                          ON series.object_id = object_name_assignment.id
                                             WHERE series_name IN (@names)
                                                   AND object_id IN (@ids)"
                            .Replace("@names", buildList(nameParams))
                            .Replace("@ids", buildList(idParams));

            // Tuples of Object Id, Object Name, and a UmiDataSeries
            var dataSeries = new List<System.Tuple<string, string, UmiDataSeries>>();

            using (var cmd = new SQLiteCommand(sql, conn)) {
                cmd.Parameters.AddRange(nameParams);
                cmd.Parameters.AddRange(idParams);
                using (var reader = cmd.ExecuteReader()) {
                    while (reader.Read()) {
                        var objectId = (string)reader["object_id"];
                        // The "as string" casts turn DBNull into null, so the object name, units
                        // and resolution are optional. The id and the series name are cast
                        // directly and must be present.
                        var objectName = reader["object_name"] as string;
                        var seriesName = (string)reader["series_name"];
                        var units = reader["units"] as string;
                        var resolution = reader["resolution"] as string;

                        // Runs a second query per series row on the same connection while the
                        // outer reader is still open. ORDER BY index_in_series makes each list
                        // position match the stored index.
                        var sqlValues = @"SELECT value
                                          FROM   data_point
                                          WHERE  series_id = @series_id
                                          ORDER  BY index_in_series";
                        var seriesIdParameter = new SQLiteParameter("@series_id", reader["series_id"]);
                        var values = new List<double>();
                        using (var cmdValues = new SQLiteCommand(sqlValues, conn)) {
                            cmdValues.Parameters.Add(seriesIdParameter);
                            using (var readerValues = cmdValues.ExecuteReader()) {
                                while (readerValues.Read()) {
                                    // The value column is declared REAL NOT NULL, which is why a
                                    // direct cast to double is used.
                                    values.Add((double)readerValues["value"]);
                                }
                            }
                        }

                        var series = new UmiDataSeries {
                            Name = seriesName,
                            Data = values,
                            Resolution = resolution,
                            Units = units
                        };

                        dataSeries.Add(System.Tuple.Create(objectId, objectName, series));
                    }
                }
            }

            // Groups rows by object id and keys each object's series by name. If one object has
            // the same series name under two modules, which the table's UNIQUE(name, module,
            // object_id) allows, ToDictionary throws ArgumentException.
            return dataSeries.GroupBy(x => x.Item1).Select(seriesForBuilding => {
                var id = seriesForBuilding.First().Item1;
                var name = seriesForBuilding.First().Item2;
                var data = seriesForBuilding.ToDictionary(x => x.Item3.Name, x => x.Item3);
                var obj = new ObjectT {
                    Id = id,
                    Name = name,
                    Data = data
                };
                return obj;
            }).ToList();
        }

        /// <summary>
        /// Reads both settings tables and ignores their key column. Plottable rows are flagged
        /// numeric and keep their value as stored. Non-plottable text that bool.TryParse accepts,
        /// such as "True", is turned into a bool; other text stays a string.
        /// </summary>
        public static IList<RawSetting> GetRawSettings(SQLiteConnection conn) {
            var ret = new List<RawSetting>();

            var sqlPlottableSettings = string.Format(
                            @"SELECT    object_id, name, value
                                        FROM      plottable_setting");
            using (var cmd = new SQLiteCommand(sqlPlottableSettings, conn))
            using (var reader = cmd.ExecuteReader()) {
                while (reader.Read()) {
                    ret.Add(new RawSetting {
                        ObjectId = (string)reader["object_id"],
                        Name = (string)reader["name"],
                        Value = reader["value"],
                        IsNumeric = true
                    }); ;
                }
            }

            var sqlSettings = string.Format(
                            @"SELECT    object_id, name, value
                                    FROM      nonplottable_setting");
            using (var cmd = new SQLiteCommand(sqlSettings, conn))
            using (var reader = cmd.ExecuteReader()) {
                while (reader.Read()) {
                    var set = new RawSetting {
                        ObjectId = (string)reader["object_id"],
                        Name = (string)reader["name"],
                        Value = (string)reader["value"],
                        IsNumeric = false
                    };
                    bool tempBoolValue;
                    if (bool.TryParse(set.Value as string, out tempBoolValue)) {
                        set.Value = tempBoolValue;
                    }
                    ret.Add(set);
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses plain CREATE TABLE with no IF NOT EXISTS, so running it on a database that already
        /// has these tables fails with a SQLite error.
        /// </summary>
        public static void Init(SQLiteConnection conn) {
            // Create the database
            var createSeriesTableSql = @"CREATE TABLE series
                            (
                                id          INTEGER PRIMARY KEY,
                                name        TEXT NOT NULL,
                                module      TEXT NOT NULL,
                                object_id   TEXT NOT NULL,
                                units       TEXT,
                                resolution  TEXT,
                                UNIQUE (name, module, object_id)
                            )";
            ExecuteNonQuery(createSeriesTableSql, conn);

            var createPointsTableSql = @"CREATE TABLE data_point
                            (
                                series_id       INTEGER NOT NULL,
                                index_in_series INTEGER NOT NULL,
                                value           REAL NOT NULL,
                                PRIMARY KEY (series_id, index_in_series),
                                FOREIGN KEY (series_id) REFERENCES series(id) ON DELETE CASCADE
                            )";
            // The composite key allows one value per position in a series, and INSERT OR REPLACE
            // overwrites that position.
            ExecuteNonQuery(createPointsTableSql, conn);

            var createPlottableSettingsTableSql = @"CREATE TABLE plottable_setting
                            (
                                key         TEXT NOT NULL,
                                object_id   TEXT NOT NULL,
                                name        TEXT NOT NULL,
                                value       REAL NOT NULL,
                                PRIMARY KEY (key, object_id, name)
                            )";
            ExecuteNonQuery(createPlottableSettingsTableSql, conn);

            var createNonPlottableSettingsTableSql = @"CREATE TABLE nonplottable_setting
                            (
                                key         TEXT NOT NULL,
                                object_id   TEXT NOT NULL,
                                name        TEXT NOT NULL,
                                value       TEXT NOT NULL,
                                PRIMARY KEY (key, object_id, name)
                            )";
            ExecuteNonQuery(createNonPlottableSettingsTableSql, conn);

            // Maps an object id to a display name. It is filled by StoreData, read by GetObjects
            // and pruned by PruneOrphanedNames.
            var createObjectNameAssignmentTableSql = @"CREATE TABLE object_name_assignment 
                            (
                                id      TEXT PRIMARY KEY, 
                                name    TEXT NOT NULL
                            )";
            ExecuteNonQuery(createObjectNameAssignmentTableSql, conn);
        }
        /// <summary>
        /// Moves each series from its originating module and old name to the new name under
        /// dummyModuleName. Each update runs on its own, outside any transaction. A rename that
        /// hits an existing (name, module, object_id) triple fails on the UNIQUE constraint.
        /// ExecuteScalar's result is discarded.
        /// </summary>
        public static void MigrateNamespacedSeries(
            SQLiteConnection conn, string dummyModuleName, IEnumerable<NamespacedSeriesMigrationData> data) {
            foreach (var obj in data) {
                ExecuteScalar(
                    "UPDATE series SET name=@new_name, module=@module WHERE name = @original_name AND module = @originating_module",
                    conn,
                    new SQLiteParameter("@new_name", obj.NewSeriesName),
                    new SQLiteParameter("@module", dummyModuleName),
                    new SQLiteParameter("@original_name", obj.OriginalSeriesName),
                    new SQLiteParameter("@originating_module", obj.OriginatingModule));
            }
        }

        /// <summary>
        /// Counts objects that own at least one series, in the same way DeleteObjects measures its
        /// result.
        /// </summary>
        public static long ObjectCount(SQLiteConnection conn) {
            return (long)ExecuteScalar("SELECT COUNT (DISTINCT object_id) FROM series",
                conn);
        }

        /// <summary>
        /// This first pass validates every object before anything is written. A NaN, or a
        /// dictionary that ValidateSeriesDictionary rejects, throws before the transaction opens,
        /// so nothing is stored.
        /// </summary>
        public static void StoreData(
            SQLiteConnection conn, string dummyModuleName, ICollection<IUmiObject> data) {
            var namesToStore = new Dictionary<string, string>();
            foreach (var obj in data) {
                UmiDataSeries.ValidateSeriesDictionary(obj.Data);
                foreach (var series in obj.Data.Values) {
                    foreach (var value in series.Data) {
                        if (double.IsNaN(value))
                            throw new System.ArgumentException(
                                $"The data series {(obj.Name ?? obj.Id)}/{series.Name} contained a NaN.",
                                nameof(data));
                    }
                }
                // Blank names are not recorded. If two objects share an id, the later object's
                // name overwrites the earlier one in this dictionary.
                if (!string.IsNullOrWhiteSpace(obj.Name)) namesToStore[obj.Id] = obj.Name;
            }

            var deleteSql = @"DELETE
                                    FROM   series
                                    WHERE  name = @name
                                            AND object_id = @object_id";

            var insertSql = @"INSERT OR REPLACE INTO series (name, module, object_id, units, resolution)
                                    VALUES (@name, @module, @object_id, @units, @resolution)";

            var selectSql = @"SELECT id
                                    FROM   series
                                    WHERE  name = @name
                                            AND module = @module
                                            AND object_id = @object_id";

            var insertValueSql = @"INSERT OR REPLACE INTO data_point (series_id, index_in_series, value) 
                                    VALUES (@series_id, @index_in_series, @value)";

            var insertNameSql = @"INSERT OR REPLACE INTO object_name_assignment (id, name) 
                                    VALUES (@object_id, @name)";

            // These parameter objects are shared. nameParam sits in three commands, and
            // objectIdParam in four, including insertNameCmd. nameNameParam is a separate object
            // with the same "@name" name because the name command binds the object's name, not a
            // series name.
            var nameParam = new SQLiteParameter("@name");
            var moduleParam = new SQLiteParameter("@module", dummyModuleName);
            var objectIdParam = new SQLiteParameter("@object_id");
            var unitsParam = new SQLiteParameter("@units");
            var resolutionParam = new SQLiteParameter("@resolution");
            var seriesIdParam = new SQLiteParameter("@series_id");
            var indexInSeriesParam = new SQLiteParameter("@index_in_series");
            var valueParam = new SQLiteParameter("@value");
            var nameNameParam = new SQLiteParameter("@name");

            using (var deleteSeriesCmd = new SQLiteCommand(deleteSql, conn))
            using (var insertSeriesCmd = new SQLiteCommand(insertSql, conn))
            using (var getSeriesIdCmd = new SQLiteCommand(selectSql, conn))
            using (var insertDataCmd = new SQLiteCommand(insertValueSql, conn))
            using (var insertNameCmd = new SQLiteCommand(insertNameSql, conn)) {
                deleteSeriesCmd.Parameters.Add(nameParam);
                deleteSeriesCmd.Parameters.Add(objectIdParam);

                insertSeriesCmd.Parameters.Add(nameParam);
                insertSeriesCmd.Parameters.Add(moduleParam);
                insertSeriesCmd.Parameters.Add(objectIdParam);
                insertSeriesCmd.Parameters.Add(unitsParam);
                insertSeriesCmd.Parameters.Add(resolutionParam);

                getSeriesIdCmd.Parameters.Add(nameParam);
                getSeriesIdCmd.Parameters.Add(moduleParam);
                getSeriesIdCmd.Parameters.Add(objectIdParam);

                insertDataCmd.Parameters.Add(seriesIdParam);
                insertDataCmd.Parameters.Add(indexInSeriesParam);
                insertDataCmd.Parameters.Add(valueParam);

                insertNameCmd.Parameters.Add(objectIdParam);
                insertNameCmd.Parameters.Add(nameNameParam);

                // All series, points and names are written in one transaction. If an exception
                // skips Commit, disposing the transaction rolls the work back.
                using (var tr = conn.BeginTransaction()) {
                    foreach (var obj in data) {
                        objectIdParam.Value = obj.Id;

                        foreach (var series in obj.Data.Values) {
                            nameParam.Value = series.Name;
                            unitsParam.Value = series.Units;
                            resolutionParam.Value = series.Resolution;

                            // Removes any existing row for this series name and object, whatever
                            // its module, before the insert creates the row again under
                            // dummyModuleName.
                            deleteSeriesCmd.ExecuteNonQuery();

                            insertSeriesCmd.ExecuteNonQuery();

                            // Have to do this to figure out what the series ID was
                            seriesIdParam.Value = (long)getSeriesIdCmd.ExecuteScalar();

                            // Positions run from 0 to Count - 1. A series [1.5, 2.0] writes the
                            // rows (id, 0, 1.5) and (id, 1, 2.0).
                            for (int i = 0; i < series.Data.Count; ++i) {
                                indexInSeriesParam.Value = i;
                                valueParam.Value = series.Data[i];
                                insertDataCmd.ExecuteNonQuery();
                            }
                        }
                    }

                    foreach (var item in namesToStore) {
                        // objectIdParam is reassigned here from the last series' object to each
                        // stored name's id, because insertNameCmd shares it.
                        objectIdParam.Value = item.Key;
                        nameNameParam.Value = item.Value;
                        insertNameCmd.ExecuteNonQuery();
                    }

                    tr.Commit();
                }
            }

            // Runs after the commit and outside the transaction.
            PruneExplicitModuleCollisions(conn, dummyModuleName);
        }

        public static void StoreRawSettings(
            SQLiteConnection conn, string dummyKey, IEnumerable<RawSetting> settings) {
            var plottableSql = @"INSERT OR REPLACE INTO plottable_setting (key, object_id, name, value) 
                                    VALUES (@key, @object_id, @name, @value)";

            var nonplottableSql = @"INSERT OR REPLACE INTO nonplottable_setting (key, object_id, name, value) 
                                    VALUES (@key, @object_id, @name, @value)";

            // A setting cleared to null loses its rows, so it reads back as unset.
            var deleteSql = @"DELETE FROM plottable_setting WHERE key = @key AND object_id = @object_id AND name = @name;
                              DELETE FROM nonplottable_setting WHERE key = @key AND object_id = @object_id AND name = @name";

            var keyParam = new SQLiteParameter("@key");
            var objectIdParam = new SQLiteParameter("@object_id");
            var nameParam = new SQLiteParameter("@name");

            // One array holds the three shared parameters, so assigning them once per setting
            // updates all three commands.
            var allParams = new SQLiteParameter[] { keyParam, objectIdParam, nameParam };

            using (var plottableSettingCmd = new SQLiteCommand(plottableSql, conn))
            using (var nonplottableSettingCmd = new SQLiteCommand(nonplottableSql, conn))
            using (var deleteSettingCmd = new SQLiteCommand(deleteSql, conn)) {
                plottableSettingCmd.Parameters.AddRange(allParams);
                deleteSettingCmd.Parameters.AddRange(allParams);

                nonplottableSettingCmd.Parameters.AddRange(allParams);

                using (var tr = conn.BeginTransaction()) {
                    foreach (var setting in settings) {
                        objectIdParam.Value = setting.ObjectId;

                        nameParam.Value = setting.Name;

                        keyParam.Value = dummyKey;

                        if (setting.Value == null) {
                            deleteSettingCmd.ExecuteNonQuery();
                        } else if (setting.IsNumeric) {
                            // @value is appended after the three shared parameters, at index 3,
                            // because each table stores it with a different type. RemoveAt(3) then
                            // drops it, so the next setting starts again with exactly three
                            // parameters.
                            plottableSettingCmd.Parameters.AddWithValue(
                                "@value", System.Convert.ToDouble(setting.Value));
                            plottableSettingCmd.ExecuteNonQuery();
                            plottableSettingCmd.Parameters.RemoveAt(3);
                        } else {
                            nonplottableSettingCmd.Parameters.AddWithValue(
                                "@value", setting.Value);
                            nonplottableSettingCmd.ExecuteNonQuery();
                            nonplottableSettingCmd.Parameters.RemoveAt(3);
                        }
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// VACUUM rebuilds the database file to reclaim free pages. SQLite refuses it while a
        /// transaction is open on the connection.
        /// </summary>
        public static void Vacuum(SQLiteConnection conn) {
            ExecuteNonQuery("VACUUM", conn);
        }

        private static SQLiteParameter[] BuildListParameters(string prefix, IEnumerable<string> values) {
            // With prefix "id" and values ["a", "b"], this yields @id0 = "a" and @id1 = "b". An
            // empty sequence yields an empty array.
            return values.Select((value, i) => new SQLiteParameter("@" + prefix + i, value)).ToArray();
        }

        /// <summary>
        /// Creates and disposes a command on every call. The params array lets callers pass zero or
        /// more bound values.
        /// </summary>
        private static object ExecuteScalar(string sql, SQLiteConnection conn, params SQLiteParameter[] parameters) {
            using (var cmd = new SQLiteCommand(sql, conn)) {
                cmd.Parameters.AddRange(parameters);
                return cmd.ExecuteScalar();
            }
        }

        private static void ExecuteNonQuery(string sql, SQLiteConnection conn, params SQLiteParameter[] parameters) {
            using (var cmd = new SQLiteCommand(sql, conn)) {
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every series that is not under dummyModuleName but shares a name with some
        /// series that is, across all objects, since the join compares names only. If "Energy"
        /// exists under module M and under dummyModuleName, the M row goes. SQLite column names
        /// ignore case, so NAME matches the name column.
        /// </summary>
        private static void PruneExplicitModuleCollisions(
            SQLiteConnection conn, string dummyModuleName) {
            ExecuteNonQuery(
                @"DELETE FROM series
                                        WHERE  id IN (SELECT a.id
                                                    FROM   series AS a
                                                            INNER JOIN series AS b
                                                                    ON a.NAME = b.NAME
                                                                        AND a.module <> @module
                                                                        AND b.module = @module)",
                conn,
                new SQLiteParameter("@module", dummyModuleName));
        }

        private static void PruneOrphanedNames(SQLiteConnection conn) {
            // Keeps a name assignment only while its id appears in series or in either settings
            // table.
            ExecuteNonQuery(@"DELETE FROM object_name_assignment
                              WHERE  id NOT IN (SELECT object_id
                                                FROM   series
                                                UNION
                                                SELECT object_id
                                                FROM   plottable_setting
                                                UNION
                                                SELECT object_id
                                                FROM   nonplottable_setting)",
                                conn);
        }
    }
}

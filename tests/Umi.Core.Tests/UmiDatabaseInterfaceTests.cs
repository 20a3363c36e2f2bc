/*
 * Exercises the SQLite-backed store on a new file per test: series data keyed by object, soft
 * deletion, typed and raw settings, series migration and cleanup. Most tests seed data with
 * StoreAB (objects A and B) and then read it back through the query methods.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Umi.Core;
using Xunit;

public class UmiDatabaseInterfaceTests : TempDir
{
    /// <summary>
    /// Only properties marked UmiSetting are stored, so NotStored reads back as null.
    /// </summary>
    public class TestSettings : SettingsObject
    {
        public override string Id { get; set; }
        [UmiSetting(IsNumeric = true)] public double? Height { get; set; }
        [UmiSetting(IsNumeric = true)] public int? Floors { get; set; }
        [UmiSetting(IsNumeric = false)] public bool Strict { get; set; }
        [UmiSetting(IsNumeric = false)] public string Template { get; set; }
        public string NotStored { get; set; }
    }

    private readonly UmiDatabaseInterface db;

    public UmiDatabaseInterfaceTests() {
        db = new UmiDatabaseInterface(Path.Combine(Dir, "umi.sqlite3"));
    }

    private static UmiDataSeries Series(string name, params double[] data) => new UmiDataSeries { Name = name, Data = data, Units = "kWh" };

    private void StoreAB() => db.StoreData(new[] {
        UmiObject.Create("a", "A", new[] { Series("m1", 1, 2), Series("m2", 3) }),
        UmiObject.Create("b", "B", new[] { Series("m1", 4) }),
    });

    [Fact]
    public void StoresAndReadsSeries() {
        var updates = 0;
        db.DatabaseUpdated += (s, e) => updates++;
        StoreAB();

        // A single StoreData batch raises DatabaseUpdated once.
        Assert.Equal(1, updates);
        var all = db.GetObjects().ToDictionary(o => o.Id);
        Assert.Equal(new[] { 1.0, 2.0 }, all["A"].Data["m1"].Data);
        Assert.Equal("kWh", all["A"].Data["m2"].Units);
        // Filtering by series name leaves only those series on each object.
        Assert.Equal(new[] { "m1" }, db.GetObjects(new[] { "m1" }).SelectMany(o => o.Data.Keys).Distinct());
        Assert.Equal(new[] { 4.0 }, db.GetObjects("m1", new[] { "B" }).Single().Data["m1"].Data);
        Assert.Equal(new[] { "m1", "m2" }, db.GetAllSeriesNames().OrderBy(n => n));
        Assert.Equal(new[] { "A", "B" }, db.GetAllObjectIds().OrderBy(n => n));
    }

    [Fact]
    public void DeletesUndeletesFlushesObjectsAndDeletesSeries() {
        StoreAB();
        // DeleteObjects returns the count and hides A until it is undeleted.
        Assert.Equal(1, db.DeleteObjects(new[] { "A" }));
        Assert.Equal(new[] { "B" }, db.GetAllObjectIds());
        Assert.Equal(1, db.UndeleteObjects(new[] { "A" }));
        Assert.Equal(2, db.GetObjects().Count);

        db.DeleteObjects(new[] { "A" });
        db.FlushDeletions();
        // After the flush, a fresh interface on the same file sees only B, and undelete finds
        // nothing.
        Assert.Equal(new[] { "B" }, new UmiDatabaseInterface(db.Path).GetAllObjectIds());
        Assert.Equal(0, db.UndeleteObjects(new[] { "A" }));

        // A's m1 and m2 went with the flush, so only B's m1 is removed, the count is 1 and no
        // names remain.
        Assert.Equal(1, db.DeleteSeries(new[] { "m1" }));
        Assert.Empty(db.GetAllSeriesNames());
    }

    [Fact]
    public void StoresAndReadsTypedAndRawSettings() {
        db.StoreSettings(new[] { new TestSettings { Id = "A", Height = 3.5, Floors = 2, Strict = true, NotStored = "x" } });

        var read = db.GetSettings<TestSettings>().Single();
        Assert.Equal(("A", 3.5, 2, true, (string)null, (string)null),
            (read.Id, read.Height, read.Floors, read.Strict, read.Template, read.NotStored));
        // Template was null and is not stored, so only three raw settings exist.
        Assert.Equal(new[] { "Floors", "Height", "Strict" }, db.GetRawSettings().Select(s => s.Name).OrderBy(n => n));

        db.StoreRawSettings(new[] { new RawSetting { ObjectId = "B", Name = "Template", Value = "t1", IsNumeric = false } });
        Assert.Equal("t1", db.GetSettings<TestSettings>().Single(s => s.Id == "B").Template);
    }

    [Fact]
    public void MigratesSeriesVacuumsAndClearsDataTables() {
        using (var conn = new SQLiteConnection("Data Source=" + db.Path)) {
            conn.Open();
            // This writes a series row in the old module-plus-name form directly, with one data
            // point of 5.0 for series id 7.
            new SQLiteCommand("INSERT INTO series (id, name, module, object_id) VALUES (7, 'Cooling', 'Umi Energy', 'A');" +
                "INSERT INTO data_point VALUES (7, 0, 5.0)", conn).ExecuteNonQuery();
        }
        db.StoreRawSettings(new[] { new RawSetting { ObjectId = "A", Name = "Height", Value = 1.0, IsNumeric = true } });

        db.MigrateNamespacedSeries(new[] { new NamespacedSeriesMigrationData("Umi Energy", "Cooling", "SDL/Cooling") });
        Assert.Equal(new[] { 5.0 }, db.GetObjects(new[] { "SDL/Cooling" }).Single().Data["SDL/Cooling"].Data);

        db.Vacuum();
        // Clearing the data tables empties objects but keeps the one raw setting.
        db.ClearAllDataTables();
        Assert.Empty(db.GetObjects());
        Assert.Single(db.GetRawSettings());
    }

    [Fact]
    public void StoreDataReplacesSeriesWholeAndRejectsBadBatches() {
        db.StoreData(new[] { UmiObject.Create("a", "A", new[] { Series("m1", 1, 2) }) });
        // The second store replaces the whole series, so [1, 2] becomes [9].
        db.StoreData(new[] { UmiObject.Create("a", "A", new[] { Series("m1", 9) }) });
        Assert.Equal(new[] { 9.0 }, db.GetObjects("m1", new[] { "A" }).Single().Data["m1"].Data);

        Assert.Throws<ArgumentException>(() => db.StoreData(new[] { UmiObject.Create("c", "C", new[] { Series("m1", double.NaN) }) }));
        var misnamed = new UmiObject { Id = "C", Data = new Dictionary<string, UmiDataSeries> { ["m9"] = Series("m1", 1) } };
        // A dictionary key that differs from the series name is rejected, as NaN is, and neither
        // batch stores C.
        Assert.Throws<ArgumentException>(() => db.StoreData(new IUmiObject[] { misnamed }));
        Assert.DoesNotContain("C", db.GetAllObjectIds());
    }

    [Fact]
    public void BinderConvertsStoredValuesToPropertyTypes() {
        db.StoreRawSettings(new[] {
            new RawSetting { ObjectId = "A", Name = "Height", Value = "tall", IsNumeric = false },
            new RawSetting { ObjectId = "A", Name = "Floors", Value = 4.0, IsNumeric = true },
            new RawSetting { ObjectId = "A", Name = "Strict", Value = "1", IsNumeric = false },
            new RawSetting { ObjectId = "A", Name = "Template", Value = 2.5, IsNumeric = true },
        });

        var read = db.GetSettings<TestSettings>().Single();
        // The binder converts types: "tall" cannot become a double and gives 0.0, 4.0 gives 4, "1"
        // gives true and numeric 2.5 gives "2.5".
        Assert.Equal((0.0, 4, true, "2.5"), (read.Height, read.Floors, read.Strict, read.Template));
    }
}

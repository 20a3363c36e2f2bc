/*
 * Saves a project into a .umi bundle, extracts it into a workspace and reads it back, checking
 * paths, database, auxiliary files and warnings. Also checks how auxiliary files are keyed and how
 * PopulateFrom picks a template library and handles an unreadable database.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Umi.Core;
using Xunit;

public class UmiProjectTests : TempDir
{
    [Fact]
    public void SavedBundleExtractsAndReadsBack() {
        var project = new UmiProject {
            RhinoDocPath = Write("src/city.3dm", "doc"),
            WeatherFilePath = Write("src/boston.epw", "epw"),
            TemplateLibraryPath = Write("src/lib.json", "{}"),
        };
        project.AddAuxiliaryFile(Write("src/notes.csv", "n"));
        project.Database = new UmiDatabaseInterface(Path.Combine(Dir, "src", "umi.sqlite3"));
        project.Database.StoreData(new[] { UmiObject.Create("b1", "A", new[] { new UmiDataSeries { Name = "m", Data = new[] { 1.0 } } }) });
        var bundle = Path.Combine(Dir, "p.umi");
        // The virtual entry is written into the bundle as an auxiliary file with no file on disk
        // behind it.
        project.Save(bundle, new[] { new VirtualAuxiliaryEntry("project-settings.json", "{\"x\":1}") });

        var workspace = Path.Combine(Dir, "ws");
        UmiProject.ExtractInto(workspace, bundle);
        // A folder in the auxiliary directory is no auxiliary file; the project saves again with it there.
        Directory.CreateDirectory(Path.Combine(workspace, "sdl-common", "folder"));
        var read = new UmiProject();
        var warnings = new List<string>();
        read.PopulateFrom(workspace, warnings);

        Assert.Empty(warnings);
        Assert.Equal(new[] { "city.3dm", "boston.epw", "lib.json" },
            new[] { read.RhinoDocPath, read.WeatherFilePath, read.TemplateLibraryPath }.Select(Path.GetFileName));
        Assert.Equal("b1", read.Database.GetObjects().Single().Name);
        Assert.Equal(new[] { "notes.csv", "project-settings.json" }, read.AuxiliaryFiles.Select(Path.GetFileName).OrderBy(n => n));
        Assert.Equal("{\"x\":1}", File.ReadAllText(read.AuxiliaryFiles.Single(f => f.EndsWith(".json"))));
        // Saving again with the extra folder present must not throw.
        read.Save(bundle);
    }

    [Fact]
    public void AuxiliaryFilesAreKeyedByFileName() {
        var project = new UmiProject();
        project.AddAuxiliaryFile("a/x.csv");
        project.AddAuxiliaryFile("b/x.csv");
        // Adding a second file with the same name replaces the first.
        Assert.Equal(new[] { "b/x.csv" }, project.AuxiliaryFiles);
        Assert.True(project.RemoveAuxiliaryFile("x.csv"));
        Assert.False(project.RemoveAuxiliaryFile("x.csv"));
    }

    [Fact]
    public void PopulateFromPrefersJsonAndWarnsOnBadFiles() {
        Write("a.json", "{}");
        Write("b.xml", "<x/>");
        Write("bad.sqlite3", "not a database, only some text long enough to be read");
        var project = new UmiProject();
        var warnings = new List<string>();
        project.PopulateFrom(Dir, warnings);

        Assert.Equal("a.json", Path.GetFileName(project.TemplateLibraryPath));
        // The unreadable database file leaves Database null and gives the single warning, while
        // the JSON file is chosen over the XML one as the library.
        Assert.Null(project.Database);
        Assert.Single(warnings);
    }
}

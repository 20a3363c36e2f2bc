/*
 * Builds a Library from the CSV files of one directory. It repeatedly picks a file whose type has
 * all its dependencies loaded, imports it into one shared Library and marks the type loaded. Files
 * that never become loadable are skipped without error. Any exception during import is returned
 * inside the ImportResult rather than thrown.
 */
using Basilisk.Core;
using Umi.RhinoMaster.TemplateLibraryCsv.Translators;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Import;

public class LibraryImporter
{
    private readonly List<string> candidateFiles;
    private readonly DependencyTracker dependencyTracker = new();
    private readonly Library result = new();
    private readonly List<string> warnings = new();

    public LibraryImporter(string directory)
    {
        result.VentilationSettings = new List<ZoneVentilation>();
        // The file list is taken once at construction, so files added to the directory later are
        // not seen.
        candidateFiles = Directory.EnumerateFiles(directory).ToList();
    }

    public ImportResult Import()
    {
        try
        {
            // Each pass loads one type. The loop ends when a full scan finds nothing loadable,
            // which must happen because a type is never returned again once loaded.
            while (ImportOne())
            {
            }
            return new ImportResult(result, warnings);
        }
        catch (Exception e)
        {
            return new ImportResult(e);
        }
    }

    private bool ImportOne()
    {
        // The scan restarts from the first file after every load. If two files share a stem, the
        // first in enumeration order is loaded and the other is skipped.
        foreach (var file in candidateFiles)
        {
            var stemName = Path.GetFileNameWithoutExtension(file);
            var type = dependencyTracker.ShouldLoadAs(stemName);
            if (type != null)
            {
                Load(file, type);
                dependencyTracker.SetLoaded(type);
                return true;
            }
        }
        return false;
    }

    private void Load(string path, Type type)
    {
        var importer = TranslatorRegistrar.GetImporter(type);
        importer.Import(path, result);
    }
}

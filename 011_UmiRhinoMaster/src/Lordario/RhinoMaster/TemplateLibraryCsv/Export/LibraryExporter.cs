/*
 * Writes every component collection of a library into one directory, one collection at a time.
 * Each collection goes to the exporter that TranslatorRegistrar holds for its element type.
 * Because the generic helper picks that exporter from the compile-time element type, the registrar
 * needs an entry under each such type.
 */
using Basilisk.Core;
using Umi.RhinoMaster.TemplateLibraryCsv.Translators;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Export;

public class LibraryExporter
{
    public void Export(Library library, string directory)
    {
        Export(library.BuildingTemplates, directory);
        Export(library.DaySchedules, directory);
        Export(library.DomesticHotWaterSettings, directory);
        Export(library.GasMaterials, directory);
        Export(library.GlazingMaterials, directory);
        Export(library.OpaqueConstructions, directory);
        Export(library.OpaqueMaterials, directory);
        Export(library.StructureDefinitions, directory);
        Export(library.VentilationSettings, directory);
        Export(library.WeekSchedules, directory);
        Export(library.WindowConstructions, directory);
        Export(library.WindowSettings, directory);
        Export(library.YearSchedules, directory);
        Export(library.Zones, directory);
        Export(library.ZoneConditionings, directory);
        Export(library.ZoneConstructionSets, directory);
        Export(library.ZoneLoads, directory);
    }

    /// <summary>
    /// T is inferred from the collection's static element type. GetExporter throws if no translator
    /// is registered under T, or if the registered one is not a Translator&lt;T&gt;, and the
    /// remaining collections are then not exported.
    /// </summary>
    void Export<T>(IEnumerable<T> components, string directory) where T : LibraryComponent
    {
        var exporter = TranslatorRegistrar.GetExporter<T>();
        exporter.Export(components, directory);
    }
}

/*
 * Maps each component type to the single translator object that both imports and exports it.
 * Import looks translators up by the runtime Type chosen by DependencyTracker, and export looks
 * them up by the generic type parameter. A key therefore has to match that type exactly: a
 * subclass does not find its base class's entry.
 */
using Basilisk.Core;
using Umi.RhinoMaster.TemplateLibraryCsv.Import;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Translators;

public static class TranslatorRegistrar
{
    /// <summary>
    /// Throws KeyNotFoundException for an unregistered type, which LibraryImporter.Import returns
    /// as the error result.
    /// </summary>
    public static ITypeImporter GetImporter(Type t)
    {
        return Translators[t];
    }

    /// <summary>
    /// The cast throws InvalidCastException if the entry stored for T is not a Translator&lt;T&gt;.
    /// </summary>
    public static Translator<T> GetExporter<T>() where T : LibraryComponent
    {
        return (Translator<T>)Translators[typeof(T)];
    }

    /// <summary>
    /// Each translator here is created once and reused for every import and export of its type.
    /// </summary>
    private static readonly Dictionary<Type, ITypeImporter> Translators = new()
    {
        { typeof(BuildingTemplate), new Translator<BuildingTemplate>() },
        { typeof(DaySchedule), new DayScheduleTranslator() },
        { typeof(DomesticHotWaterSettings), new Translator<DomesticHotWaterSettings>() },
        { typeof(GasMaterial), new MaterialTranslator<GasMaterial>() },
        { typeof(GlazingMaterial), new MaterialTranslator<GlazingMaterial>() },
        { typeof(OpaqueConstruction), new LayeredConstructionTranslator<OpaqueConstruction, OpaqueMaterial>() },
        { typeof(OpaqueMaterial), new MaterialTranslator<OpaqueMaterial>() },
        { typeof(StructureInformation), new StructureInformationTranslator() },
        { typeof(WeekSchedule), new WeekScheduleTranslator() },
        { typeof(WindowConstruction), new LayeredConstructionTranslator<WindowConstruction, WindowMaterialBase>() },
        { typeof(WindowSettings), new Translator<WindowSettings>() },
        { typeof(YearSchedule), new YearScheduleTranslator() },
        { typeof(ZoneConditioning), new Translator<ZoneConditioning>() },
        { typeof(ZoneConstructions), new Translator<ZoneConstructions>() },
        { typeof(ZoneDefinition), new Translator<ZoneDefinition>() },
        { typeof(ZoneLoads), new Translator<ZoneLoads>() },
        { typeof(ZoneVentilation), new Translator<ZoneVentilation>() }
    };
}

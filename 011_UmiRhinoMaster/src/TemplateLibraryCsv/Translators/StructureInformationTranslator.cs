/*
 * Puts a structure's mass ratios after its mapped columns as a count then three fields each
 * (material name, normal ratio, high-load ratio); import finds each material by name among the
 * imported OpaqueMaterial components.
 */
using Basilisk.Core;
using CsvHelper;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Translators;

/// <summary>
/// The mass ratios follow their count, each as material name, normal and high-load ratio.
/// </summary>
public class StructureInformationTranslator : Translator<StructureInformation>
{
    protected override void WriteListHeader(CsvWriter csv)
    {
        csv.WriteField("Mass Ratio Count");
        csv.WriteField("Mass Ratios");
    }

    protected override void WriteListFields(StructureInformation component, CsvWriter csv) =>
        WriteList(component.MassRatios, csv, ratio =>
        {
            csv.WriteField(ratio.Material?.Name);
            csv.WriteField(ratio.NormalRatio);
            csv.WriteField(ratio.HighLoadRatio);
        });

    /// <summary>
    /// Width 3: a count of 2 at index 12 reads the ratios from fields 13–15 and 16–18; an empty
    /// name gives a null material, and a name with no matching OpaqueMaterial throws
    /// KeyNotFoundException.
    /// </summary>
    protected override void ReadListFields(StructureInformation component, CsvReader csv, int index, IEnumerable<LibraryComponent> knownComponents) =>
        component.MassRatios = ReadList(csv, index, 3, f => new MassRatios
        {
            Material = Find<OpaqueMaterial>(knownComponents, csv.GetField(f)),
            NormalRatio = csv.GetField<double>(f + 1),
            HighLoadRatio = csv.GetField<double>(f + 2)
        });
}

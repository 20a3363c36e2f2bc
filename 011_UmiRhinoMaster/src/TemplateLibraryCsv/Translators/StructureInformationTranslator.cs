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

    protected override void WriteListFields(StructureInformation component, CsvWriter csv)
    {
        csv.WriteField(component.MassRatios.Count);
        foreach (var ratio in component.MassRatios)
        {
            csv.WriteField(ratio.Material?.Name);
            csv.WriteField(ratio.NormalRatio);
            csv.WriteField(ratio.HighLoadRatio);
        }
    }

    protected override void ReadListFields(StructureInformation component, CsvReader csv, int index, IEnumerable<LibraryComponent> knownComponents)
    {
        component.MassRatios = Enumerable.Range(0, csv.GetField<int>(index))
            .Select(i => new MassRatios
            {
                Material = Find<OpaqueMaterial>(knownComponents, csv.GetField(index + 1 + i * 3)),
                NormalRatio = csv.GetField<double>(index + 2 + i * 3),
                HighLoadRatio = csv.GetField<double>(index + 3 + i * 3)
            })
            .ToList();
    }
}

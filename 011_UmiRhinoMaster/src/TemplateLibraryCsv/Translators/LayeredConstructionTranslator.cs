using Basilisk.Core;
using CsvHelper;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Translators;

/// <summary>
/// The layers follow their count, outside to inside, each as material name and thickness.
/// </summary>
public class LayeredConstructionTranslator<TCons, TMat> : Translator<TCons>
    where TCons : LayeredConstruction<TMat>
    where TMat : MaterialBase
{
    protected override void WriteListHeader(CsvWriter csv)
    {
        csv.WriteField("Layer Count");
        csv.WriteField("Layers");
    }

    protected override void WriteListFields(TCons component, CsvWriter csv)
    {
        csv.WriteField(component.Layers.Count);
        foreach (var layer in component.Layers)
        {
            csv.WriteField(layer.Material?.Name);
            csv.WriteField(layer.Thickness);
        }
    }

    protected override void ReadListFields(TCons component, CsvReader csv, int index, IEnumerable<LibraryComponent> knownComponents)
    {
        component.Layers = Enumerable.Range(0, csv.GetField<int>(index))
            .Select(i => new MaterialLayer<TMat>
            {
                Material = Find<TMat>(knownComponents, csv.GetField(index + 1 + i * 2)),
                Thickness = csv.GetField<double>(index + 2 + i * 2)
            })
            .ToList();
    }
}

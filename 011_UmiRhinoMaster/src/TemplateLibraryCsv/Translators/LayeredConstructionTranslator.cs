/*
 * Puts a layered construction's layers after its mapped columns as a count then a material name
 * and thickness per layer; import finds each material by name among the components already
 * imported.
 */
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

    protected override void WriteListFields(TCons component, CsvWriter csv) =>
        WriteList(component.Layers, csv, layer =>
        {
            csv.WriteField(layer.Material?.Name);
            csv.WriteField(layer.Thickness);
        });

    /// <summary>
    /// Width 2: a count of 3 at index 8 reads the layers from fields 9–10, 11–12 and 13–14; an
    /// empty name gives a null material, and an unknown name throws KeyNotFoundException.
    /// </summary>
    protected override void ReadListFields(TCons component, CsvReader csv, int index, IEnumerable<LibraryComponent> knownComponents) =>
        component.Layers = ReadList(csv, index, 2, f => new MaterialLayer<TMat>
        {
            Material = Find<TMat>(knownComponents, csv.GetField(f)),
            Thickness = csv.GetField<double>(f + 1)
        });
}

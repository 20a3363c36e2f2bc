/*
 * Puts a material's substitution rate pattern after its mapped columns as a count then one field
 * per rate, and reads it back as an array.
 */
using Basilisk.Core;
using CsvHelper;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Translators;

/// <summary>
/// The substitution rate pattern follows its count.
/// </summary>
public class MaterialTranslator<TMat> : Translator<TMat> where TMat : MaterialBase
{
    protected override void WriteListHeader(CsvWriter csv)
    {
        csv.WriteField("Substitution Rate Count");
        csv.WriteField("Substitution Rates");
    }

    /// <summary>
    /// A null pattern is written as a count of zero, so it comes back as an empty array, not null.
    /// </summary>
    protected override void WriteListFields(TMat component, CsvWriter csv) => WriteValues(component.SubstitutionRatePattern, csv);

    protected override void ReadListFields(TMat component, CsvReader csv, int index, IEnumerable<LibraryComponent> knownComponents) =>
        component.SubstitutionRatePattern = ReadValues(csv, index);
}

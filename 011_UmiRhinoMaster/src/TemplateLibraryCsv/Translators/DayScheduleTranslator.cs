/*
 * Puts a day schedule's hourly values after its mapped columns as a count then one field per
 * value, and reads them back as an array.
 */
using Basilisk.Core;
using CsvHelper;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Translators;

/// <summary>
/// The hourly values follow their count.
/// </summary>
public class DayScheduleTranslator : Translator<DaySchedule>
{
    protected override void WriteListHeader(CsvWriter csv)
    {
        csv.WriteField("Value Count");
        csv.WriteField("Values");
    }

    protected override void WriteListFields(DaySchedule component, CsvWriter csv) => WriteValues(component.Values, csv);

    /// <summary>
    /// Index is the field after the mapped columns and holds the count: 24 there at index 10 means
    /// the values are read from fields 11 to 34.
    /// </summary>
    protected override void ReadListFields(DaySchedule component, CsvReader csv, int index, IEnumerable<LibraryComponent> knownComponents) =>
        component.Values = ReadValues(csv, index);
}

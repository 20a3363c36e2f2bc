/*
 * Reads and writes year schedules as CSV rows: the automapped columns, then a part count, then
 * three columns per part holding start date, end date and week-schedule name. Parts is left out of
 * automapping. Import resolves each part's week schedule by name among the known components, and
 * dates travel as month/day text with no year.
 */
using Basilisk.Core;
using System.Globalization;
using CsvHelper;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Translators;

public class YearScheduleTranslator : Translator<YearSchedule>
{
    /// <summary>
    /// Month and day without leading zeros, so 5 March is written as 3/5.
    /// </summary>
    private const string WriteDateFormat = "M/d";

    protected override void Export(IEnumerable<YearSchedule> components, CsvWriter csv)
    {
        csv.Configuration.RegisterClassMap(new ClassMap());
        WriteHeader(csv);
        foreach (var component in components)
            WriteRecord(component, csv);
    }

    protected override ICollection<YearSchedule> Import(CsvReader csv, IEnumerable<LibraryComponent> knownComponents)
    {
        var map = new ClassMap();
        csv.Configuration.RegisterClassMap(map);
        // This is the index of the part-count column. With two automapped columns the count sits
        // at index 2 and the parts follow at 3 to 5, 6 to 8, and so on.
        var automappedCount = map.MemberMaps.Count(m => !m.Data.Ignore);
        // Unnamed week schedules are skipped. Duplicate names make ToDictionary throw, and an
        // unknown name in a part throws KeyNotFoundException.
        var weekSchedules = knownComponents.OfType<WeekSchedule>()
            .Where(s => s.Name != null)
            .ToDictionary(s => s.Name!);

        var result = new List<YearSchedule>();
        while (csv.Read())
        {
            var record = csv.GetRecord<YearSchedule>();
            var partCount = csv.GetField<int>(automappedCount );
            // Parts is rebuilt from the file's columns, replacing whatever GetRecord left in it.
            record.Parts = new List<YearSchedulePart>(partCount);
            for (var i = 0; i < partCount; i++)
            {
                // Each part takes three columns, counted from just past the count column.
                var start = automappedCount + 1 + i*3;
                // Only day and month are kept from the parsed dates; "M/d" is read and written in
                // the invariant culture, so it means month first on every machine.
                var from = DateTime.Parse(csv.GetField(start), CultureInfo.InvariantCulture);
                var to = DateTime.Parse(csv.GetField(start + 1), CultureInfo.InvariantCulture);
                record.Parts.Add(new YearSchedulePart
                {
                    FromDay = from.Day,
                    FromMonth = from.Month,
                    ToDay = to.Day,
                    ToMonth = to.Month,
                    Schedule = weekSchedules[csv.GetField(start + 2)]
                });
            }
            result.Add(record);
        }
        return result;
    }

    private void WriteHeader(CsvWriter csv)
    {
        csv.WriteHeader<YearSchedule>();
        csv.WriteField("Part Count");
        // Only the first part column has a header name. The rest of each row runs past the header,
        // which import tolerates because it reads parts by index.
        csv.WriteField("Parts");
        csv.NextRecord();
    }

    private void WriteRecord(YearSchedule schedule, CsvWriter csv)
    {
        csv.WriteRecord(schedule);
        csv.WriteField(schedule.Parts.Count);
        foreach (var part in schedule.Parts)
        {
            // The year only makes a valid DateTime; the format writes month and day alone.
            var date = new DateTime(2006,part.FromMonth, part.FromDay);
            csv.WriteField(date.ToString(WriteDateFormat, CultureInfo.InvariantCulture));
            date = new DateTime(2006, part.ToMonth, part.ToDay);
            csv.WriteField(date.ToString(WriteDateFormat, CultureInfo.InvariantCulture));
            csv.WriteField(part.Schedule?.Name);
        }
        csv.NextRecord();
    }

    private class ClassMap : Translator<YearSchedule>.ClassMap
    {
        public ClassMap()
        {
            Map(s => s.Parts).Ignore();
        }
    }
}

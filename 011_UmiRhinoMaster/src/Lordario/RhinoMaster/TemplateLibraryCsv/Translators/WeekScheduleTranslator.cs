/*
 * Reads and writes week schedules as CSV rows: the automapped columns come first, followed by
 * seven day-schedule names from Monday to Sunday. Days is left out of automapping and handled by
 * hand. Export writes each day's name, and import resolves those names against the day schedules
 * already present among the known components.
 */
using Basilisk.Core;
using CsvHelper;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Translators;

public class WeekScheduleTranslator : Translator<WeekSchedule>
{
    protected override void Export(IEnumerable<WeekSchedule> components, CsvWriter csv)
    {
        csv.Configuration.RegisterClassMap(new ClassMap());
        WriteHeader(csv);
        foreach (var component in components)
            WriteRecord(component, csv);
    }

    protected override ICollection<WeekSchedule> Import(CsvReader csv, IEnumerable<LibraryComponent> knownComponents)
    {
        var map = new ClassMap();
        csv.Configuration.RegisterClassMap(new ClassMap());
        // Day columns start right after the automapped ones, so the count of non-ignored member
        // maps is the first day index. With three automapped columns, Monday to Sunday are read
        // from indexes 3 to 9.
        var automappedCount = map.MemberMaps.Count(m => !m.Data.Ignore);
        // Schedules without a name cannot be referenced and are left out. Two day schedules with
        // the same name make ToDictionary throw, and a name in the file with no match throws
        // KeyNotFoundException.
        var daySchedules = knownComponents.OfType<DaySchedule>()
            .Where(s => s.Name != null)
            .ToDictionary(s => s.Name!);

        var result = new List<WeekSchedule>();
        while (csv.Read())
        {
            var record = csv.GetRecord<WeekSchedule>();
            record.Days = Enumerable.Range(automappedCount, 7)
                .Select(i => daySchedules[csv.GetField(i)])
                .ToArray();
            result.Add(record);
        }
        return result;
    }

    private void WriteHeader(CsvWriter csv)
    {
        csv.WriteHeader<WeekSchedule>();
        csv.WriteField("Monday");
        csv.WriteField("Tuesday");
        csv.WriteField("Wednesday");
        csv.WriteField("Thursday");
        csv.WriteField("Friday");
        csv.WriteField("Saturday");
        csv.WriteField("Sunday");
        csv.NextRecord();
    }

    private void WriteRecord(WeekSchedule schedule, CsvWriter csv)
    {
        csv.WriteRecord(schedule);
        // Names are written in the order the Days collection holds them, and import reads them
        // back as Monday first.
        foreach (var day in schedule.Days)
            csv.WriteField(day.Name);
        csv.NextRecord();
    }

    private class ClassMap : Translator<WeekSchedule>.ClassMap
    {
        public ClassMap()
        {
            Map(s => s.Days).Ignore();
        }
    }
}

// Stand-in for the outside Basilisk library: day, week and year schedules.
namespace Basilisk.Core;

public class DaySchedule : LibraryComponent
{
    /// <summary>One value per hour.</summary>
    public double[] Values { get; set; }
}

public class WeekSchedule : LibraryComponent
{
    /// <summary>Monday to Sunday.</summary>
    public DaySchedule[] Days { get; set; }
}

public class YearSchedule : LibraryComponent
{
    public List<YearSchedulePart> Parts { get; set; } = new();
}

public class YearSchedulePart
{
    public int FromMonth { get; set; }
    public int FromDay { get; set; }
    public int ToMonth { get; set; }
    public int ToDay { get; set; }
    public WeekSchedule Schedule { get; set; }
}

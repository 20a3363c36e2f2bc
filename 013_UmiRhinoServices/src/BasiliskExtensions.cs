using System;
using System.Collections.Generic;
using System.Linq;
using Basilisk.Core;

namespace Umi.RhinoServices;

/// <summary>
/// Helpers that turn template library data into the flat forms used by simulations.
/// </summary>
public static class BasiliskExtensions
{
    public static IEnumerable<string> AvailableTemplateNames(this Library templateLibrary)
    {
        // Returns null, not an empty list, when the library is null; unnamed templates are
        // dropped.
        return templateLibrary?.BuildingTemplates.Select(t => t.Name).OfType<string>().ToArray();
    }

    /// <summary>
    /// Returns the combined occupancy of the core and perimeter templates. This assumes the template has 300% envelope
    /// to floor area ratio.
    /// </summary>
    public static double? OccupantDensity(this BuildingTemplate template)
    {
        // If either zone or its loads is missing, the sum is null and so is the result. Example:
        // core 0.1 and perimeter 0.05 give 0.075.
        return ((template?.Core?.Loads?.PeopleDensity + template?.Perimeter?.Loads?.PeopleDensity) / 2);
    }

    /// <summary>
    /// Converts a <see cref="YearSchedule"/> to an array that gives the value for every hour of the year.
    /// </summary>
    /// <param name="schedule">The year schedule to convert. May be null.</param>
    /// <returns>An array where each item is the schedule's value for that hour of the year. The array is
    /// initialized to all zeroes if the schedule argument is null.</returns>
    /// <exception cref="ArgumentException">The schedule was malformed.</exception>
    public static double[] ToHourArray(this YearSchedule schedule, DayOfWeek january1st)
    {
        // from Honeybee-Energy ScheduleRuleset.to.annualHourlyData
        var hourValues = new double[8760];

        if (schedule == null)
        {
            return hourValues;
        }

        // A non-leap year is used so the year has 365 days, which fills exactly 8760 hours.
        var start = new DateTime(1986, 1, 1);
        foreach (var part in schedule.Parts)
        {
            var from = new DateTime(1986, part.FromMonth, part.FromDay);
            var to = new DateTime(1986, part.ToMonth, part.ToDay);
            if (from > to)
            {
                throw new ArgumentException($"A schedule part ends before it begins ({to.ToShortDateString()} is before {from.ToShortDateString()})");
            }

            // Day index from January 1, so March 1 becomes 59.
            var fromIndex = (int)(from - start).TotalDays;
            var toIndex = (int)(to - start).TotalDays;
            if (part.Schedule == null)
            {
                throw new ArgumentException("A schedule is null");
            }

            if (part.Schedule.Days.Length != 7)
            {
                throw new ArgumentException($"A schedule must have 7 days (not {part.Schedule.Days.Length})");
            }

            // Later parts overwrite earlier ones where their date ranges overlap; days covered by
            // no part stay zero.
            for (var dayindex = fromIndex; dayindex <= toIndex; dayindex++)
            {
                // Assumes the week schedule begins on Monday: the +6 shifts the DayOfWeek
                // numbering where Sunday is 0. Example: with a Sunday January 1st, day 0 gives
                // (0+0+6)%7 = 6, the last day of the week.
                var dayOfWeek = (int)(january1st + dayindex + 6) % 7;

                var hourStart = dayindex * 24;
                for (var hour = 0; hour < 24; hour++)
                {
                    // Expects 24 values per day; shorter arrays throw IndexOutOfRangeException.
                    hourValues[hourStart + hour] = part.Schedule.Days[dayOfWeek].Values[hour];
                }
            }
        }

        return hourValues;
    }

    /// <summary>
    /// Converts a <see cref="WeekSchedule"/> to an array with 168 elements.
    /// </summary>
    public static double[] ToHourArray(this WeekSchedule schedule)
    {
        if (schedule.Days.Length != 7)
        {
            throw new ArgumentException($"A week must have 7 days (not {schedule.Days.Length})");
        }

        // Assumes 24 values per day, so 7 days give 168 items; other lengths pass through
        // unchecked.
        return schedule.Days.SelectMany(day => day.Values).ToArray();
    }
}

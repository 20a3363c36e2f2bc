using System;
using System.IO;
using System.Linq;

namespace Umi.RhinoServices;

public static class Helpers
{
    /// <summary>
    /// Falls back to Sunday when no header gives a start day.
    /// </summary>
    public static DayOfWeek FirstDayOfYear(string epwPath)
    {
        // The file is read line by line only until the first data line, so the whole file is not
        // scanned.
        using (var sr = new StreamReader(epwPath))
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                var lineArray = line.Split(',');
                // A numeric first field marks the start of weather data; the header was passed
                // without finding a day.
                if (int.TryParse(lineArray[0], out _))
                {
                    // found some numbers at the start of the line
                    return DayOfWeek.Sunday;
                }
                // The first number should either be a number (beginning of weather data)
                // or the string "DATA PERIODS"

                if (lineArray[0] == "DATA PERIODS")
                {
                    // this surely is the position in the array specified in the epw spec
                    Enum.TryParse(lineArray[4], true, out DayOfWeek day);
                    // If the field does not parse as a day name, TryParse leaves the default,
                    // Sunday.
                    return day;
                }
            }
        }

        // We coulnd't find the day of week (which is sad)
        // this leaves us no choice but to return something anyway:
        return DayOfWeek.Sunday;
    }

    /// <summary>
    /// Returns the city name for the specified EPW file.
    /// </summary>
    /// <param name="path">The path of an EPW file</param>
    public static string ParseEpwName(string path)
    {
        // A null path gives null rather than an error.
        if (path == null)
        {
            return null;
        }

        // Reads only the first line; the city is its second comma-separated field.
        var line = File.ReadLines(path).FirstOrDefault();
        if (line == null)
        {
            throw new Exception("The specified weather file is empty.");
        }

        var items = line.Split(',');
        if (items.Length < 2)
        {
            throw new Exception("The specified weather file has an unknown format.");
        }

        return items[1];
    }
}

/*
 * Reads an EnergyPlus .eso output file into one ZoneVariable per variable number above 5. The
 * first line is skipped. Dictionary lines up to DataDictionaryEndMarker map each number to a new
 * variable named after its fourth field. The following data lines, up to DataEndMarker or end of
 * file, append each line's second field to the variable with that number, so Values keeps the
 * file's order. The markers are static, so changing them affects every later call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Umi.Bia.EnergyPlus;

public class ZoneVariable {
    /// <summary>
    /// Strips an optional trailing "[units]" and "!comment", e.g. "Zone Operative Temperature [C]
    /// !Hourly" becomes "Zone Operative Temperature".
    /// </summary>
    const string UnitsAndComment = @"(\s*\[.*\])?(\s*!.*)?$";
    private readonly List<double> values = new();

    public ZoneVariable(string name) {
        Name = name;
    }

    public static string DataDictionaryEndMarker { get; set; } = "End of Data Dictionary";
    public static string DataEndMarker { get; set; } = "End of Data";
    public string Name { get; }
    public IReadOnlyList<double> Values => values;

    public static IEnumerable<ZoneVariable> LoadAll(string esoFilePath) {
        var variableNumberDictionary = new Dictionary<int, ZoneVariable>();
        using (var sr = new StreamReader(esoFilePath)) {
            string line = sr.ReadLine();
            if (line != null) {
                line = sr.ReadLine();
                while (line != null && line != DataDictionaryEndMarker) {
                    String[] line1 = line.Split(',');
                    int variableNumber = int.Parse(line1[0]);

                    if (variableNumber > 5) {
                        String variableName = Regex.Replace(line1[3], UnitsAndComment, string.Empty, RegexOptions.Compiled);
                        ZoneVariable zv = new ZoneVariable(variableName);
                        // A number declared twice makes Add throw ArgumentException.
                        variableNumberDictionary.Add(variableNumber, zv);
                    }

                    line = sr.ReadLine();
                }

                // Hitting end of file before the dictionary end marker is an error; the data
                // section can end at end of file without one.
                if (line == null) throw new Exception("The .eso file '" + esoFilePath + "' is improperly formatted");

                line = sr.ReadLine();
                while (line != null && line != DataEndMarker) {
                    String[] line1 = line.Split(',');
                    int variableNumber = int.Parse(line1[0]);
                    if (variableNumber > 5) {
                        // Invariant culture makes the decimal point parse the same on any system
                        // locale.
                        var variableValue = double.Parse(line1[1], CultureInfo.InvariantCulture);
                        // A data line whose number was not declared above 5 in the dictionary
                        // throws KeyNotFoundException.
                        variableNumberDictionary[variableNumber].values.Add(variableValue);
                    }

                    line = sr.ReadLine();
                }
            } else {
                throw new Exception("The .eso file '" + esoFilePath + "' is empty");
            }
        }

        return variableNumberDictionary.Values;
    }
}

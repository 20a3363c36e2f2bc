/*
 * Reads an EnergyPlus .eso output file into one object per reported variable. Each object holds a
 * zone label, a name with units and comment stripped, and its values in file order. LoadAll first
 * reads the data dictionary to register variables by report id up to the end marker. It then reads
 * data lines up to the data end marker and appends each value to the variable with that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace Umi.Energy
{
    public class EnergyPlusZoneVariable
    {
        /// <summary>
        /// Matches an optional trailing bracketed part and an optional "!" comment. For example,
        /// "Zone Operative Temperature [C] !Hourly" becomes "Zone Operative Temperature".
        /// </summary>
        const string UnitsAndComment = @"(\s*\[.*\])?(\s*!.*)?$";

        public static string DataDictionaryEndMarker { get; set; } = "End of Data Dictionary";
        public static string DataEndMarker { get; set; } = "End of Data";

        public IList<double> Values { get; set; } = new List<double>();

        public EnergyPlusZoneVariable(string name, string zoneLabel)
        {
            Name = name;
            ZoneLabel = zoneLabel;
        }

        public string Name { get; set; }
        public string ZoneLabel { get; set; }

        public static IEnumerable<EnergyPlusZoneVariable> LoadAll(string esoFilePath)
        {
            var variables = new Dictionary<int, EnergyPlusZoneVariable>();

            using (var reader = new StreamReader(esoFilePath))
            {
                string line;

                // The first line is a header and is skipped; an empty file throws.
                line = reader.ReadLine();
                if (line is null)
                    throw new Exception("The .eso file '" + esoFilePath + "' is empty");

                while ((line = reader.ReadLine()) != null && line != DataDictionaryEndMarker)
                {
                    string[] tokens;
                    tokens = line.Split(',');
                    var id = int.Parse(tokens[0]);
                    // Report ids of 5 or less are ignored here and in the data section. Field 2 is
                    // taken as the zone label and field 3 as the name.
                    if (id > 5)
                    {
                        string zoneLabel = tokens[2];
                        string name = Regex.Replace(tokens[3], UnitsAndComment, String.Empty, RegexOptions.Compiled);
                        var v = new EnergyPlusZoneVariable(name, zoneLabel);
                        variables.Add(id, v);
                    }
                }

                // Reaching the end of the file before the dictionary end marker leaves line null.
                if (line is null)
                    throw new Exception("The .eso file '" + esoFilePath + "' is improperly formatted");

                while ((line = reader.ReadLine()) != null && line != DataEndMarker)
                {
                    string[] tokens = line.Split(',');
                    var id = int.Parse(tokens[0]);
                    if (id > 5)
                    {
                        var value = double.Parse(tokens[1]);
                        // A data id that is not declared in the dictionary throws
                        // KeyNotFoundException. Malformed numbers make int.Parse or double.Parse
                        // throw.
                        variables[id].Values.Add(value);
                    }
                }
            }

            // The variables come from a Dictionary, whose enumeration order is not specified.
            return variables.Values;
        }

        /// <summary>
        /// Values is copied into a new list, so changing the copy's values leaves the original
        /// untouched.
        /// </summary>
        public EnergyPlusZoneVariable Duplicate()
        {
            return new EnergyPlusZoneVariable(Name, ZoneLabel)
            {
                Values = Values.ToList()
            };
        }
    }
}

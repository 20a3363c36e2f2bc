// Stand-in for ArchsimLib (outside energy-modelling library): reads an EnergyPlus .eso output file into per-variable series.
using System.Globalization;
using System.IO;

namespace ArchsimLib
{
    public class EsoReader
    {
        /// <summary>sensor: a report variable (it has a key); meter: a meter.</summary>
        public enum esoType { sensor, meter }

        public class EsoResult
        {
            public esoType typ;
            /// <summary>The model zone the key names (the key itself when it names none).</summary>
            public string zone;
            /// <summary>The variable or meter name, without its unit.</summary>
            public string tag;
            public List<double> values { get; set; } = new();
        }

        public static IDictionary<int, EsoResult> LoadEsoFile(string esoPath, ThermalModel tm) => LoadEsoFile(esoPath, new ThermalModelSerializable(tm));

        /// <summary>
        /// The data dictionary (up to "End of Data Dictionary"), then the data lines (up to "End of Data"), keyed by report
        /// number. A key such as "PERIM IDEAL LOADS AIR" belongs to the model zone it starts with (the longest such
        /// name); energy and power values (J, W) of a zone are scaled by the zone's multiplier.
        /// </summary>
        public static IDictionary<int, EsoResult> LoadEsoFile(string esoPath, ThermalModelSerializable tm)
        {
            var results = new Dictionary<int, EsoResult>();
            var scale = new Dictionary<int, double>();
            using var reader = new StreamReader(esoPath);
            reader.ReadLine();
            string line;
            while ((line = reader.ReadLine()) != null && line.Trim() != "End of Data Dictionary")
            {
                var parts = line.Split('!')[0].Split(',').Select(p => p.Trim()).ToArray();
                var last = parts[parts.Length - 1];
                var unitAt = last.LastIndexOf(" [", StringComparison.Ordinal);
                // Time-stamp records (Environment Title[], Month[], DayType...) carry no " [unit]".
                if (parts.Length < 3 || unitAt < 0) continue;
                var id = int.Parse(parts[0], CultureInfo.InvariantCulture);
                var unit = last.Substring(unitAt + 2).TrimEnd(']');
                var r = new EsoResult { tag = last.Substring(0, unitAt), typ = parts.Length > 3 ? esoType.sensor : esoType.meter, zone = parts.Length > 3 ? parts[2] : "" };
                var owner = tm.ZoneMultipliers.Keys.Where(z => r.zone.Equals(z, StringComparison.OrdinalIgnoreCase) || r.zone.StartsWith(z + " ", StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(z => z.Length).FirstOrDefault();
                if (owner != null) r.zone = owner;
                scale[id] = owner != null && (unit == "J" || unit == "W") ? tm.ZoneMultipliers[owner] : 1;
                results[id] = r;
            }
            while ((line = reader.ReadLine()) != null && line.Trim() != "End of Data")
            {
                var parts = line.Split(',');
                if (parts.Length > 1 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) && results.TryGetValue(id, out var r))
                    r.values.Add(double.Parse(parts[1], CultureInfo.InvariantCulture) * scale[id]);
            }
            return results;
        }
    }
}

/*
 * Defines the keys under which energy series are stored in UMI data dictionaries, and gathers them
 * in All.
 */
using System.Collections.Generic;

namespace Umi.RhinoServices.Energy
{
    public static class MetricName
    {
        public const string Cooling = "SDL/Cooling";
        public const string DomesticHotWater = "SDL/Domestic Hot Water";
        public const string Equipment = "SDL/Equipment";
        public const string Heating = "SDL/Heating";
        public const string Lighting = "SDL/Lighting";
        /// <summary>
        /// Total area uses a different prefix from the other metrics; lookups by string must use
        /// this exact key.
        /// </summary>
        public const string TotalArea = "SDL Energy/Total Area";
        public const string TotalEnergy = "SDL/Total Operational Energy";
        public const string WindowRadiation = "SDL/Window Radiation";

        /// <summary>
        /// All holds the eight keys in a different order from the constant declarations.
        /// </summary>
        public static IReadOnlyCollection<string> All { get; } = new[]
        {
            Cooling,
            Heating,
            DomesticHotWater,
            Equipment,
            Lighting,
            TotalArea,
            TotalEnergy,
            WindowRadiation,
        };
    }
}

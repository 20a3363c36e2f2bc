/*
 * Central names for energy metrics. The database keys reuse the MetricName constants from the
 * services layer, alongside EnergyPlus output variable names and the overheating label. Two maps
 * translate control labels and EnergyPlus variable names into those database keys.
 */
using System.Collections.Generic;
using Umi.RhinoServices.Energy;

namespace Umi.Energy
{
    public static class MetricNames
    {
        /// <summary>
        /// Constants copied from constants are fixed at compile time in this assembly.
        /// </summary>
        public const string Cooling = MetricName.Cooling;
        public const string Heating = MetricName.Heating;
        public const string HotWater = MetricName.DomesticHotWater;
        public const string Equipment = MetricName.Equipment;
        public const string Lighting = MetricName.Lighting;
        public const string TotalArea = MetricName.TotalArea;
        public const string TotalEnergy = MetricName.TotalEnergy;
        public const string WindowRadiation = MetricName.WindowRadiation;

        public const string EPlusDomesticHotWaterName = "Water Use Equipment Heating Energy";
        public const string EPlusHeatingLoadName = "Zone Ideal Loads Supply Air Total Heating Energy";
        public const string EPlusCoolingLoadName = "Zone Ideal Loads Supply Air Total Cooling Energy";
        public const string EPlusTemperatureName = "Zone Operative Temperature";

        /// <summary>
        /// Falsecoloring checks the same text "Overheating" literally. It is absent from
        /// InterfaceToDatabaseNameMap, so it takes its own path there.
        /// </summary>
        public const string ThermalComfortDisplayName = "Overheating";

        /// <summary>
        /// A new dictionary is built on every read, so changes a caller makes never reach other
        /// callers. Keys must match the control labels exactly, since the default comparer is
        /// case-sensitive.
        /// </summary>
        public static Dictionary<string, string> InterfaceToDatabaseNameMap
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    ["Cooling"]          = Cooling,
                    ["Heating"]          = Heating,
                    ["Domestic Hot Water"] = HotWater,
                    ["Equipment"]        = Equipment,
                    ["Lighting"]         = Lighting,
                    ["Total Energy"]     = TotalEnergy,
                };
            }
        }

        /// <summary>
        /// Keys must equal EnergyPlus variable names exactly. The temperature name is not mapped,
        /// and neither are total area or total energy.
        /// </summary>
        public static Dictionary<string, string> EPlusToDatabaseNameMap
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    ["Zone Lights Electric Energy"] = Lighting,
                    ["Zone Electric Equipment Electric Energy"] = Equipment,
                    [EPlusHeatingLoadName] = Heating,
                    [EPlusCoolingLoadName] = Cooling,
                    [EPlusDomesticHotWaterName] = HotWater,
                    ["Zone Windows Total Transmitted Solar Radiation Energy"] = WindowRadiation
                };
            }
        }
    }
}

/*
 * Pairs a variable name with its series of numeric values. Nested constants hold the exact
 * EnergyPlus output variable names for cooling, heating, domestic hot water, equipment, lighting
 * and transmitted window solar energy.
 */
namespace Umi.Energy.EnergyPlus {
    public class EnergyPlusVariable {
        public EnergyPlusVariable(string name, double[] values) {
            this.Name = name;
            this.Values = values;
        }

        public string Name { get; }
        /// <summary>
        /// The array passed in is stored by reference, so later changes by the caller show here.
        /// </summary>
        public double[] Values { get; }

        public static class Names {
            public const string Cooling = "Zone Ideal Loads Supply Air Total Cooling Energy";
            public const string DomesticHotWater = "Water Use Equipment Heating Energy";
            public const string Equipment = "Zone Electric Equipment Electric Energy";
            public const string Heating = "Zone Ideal Loads Supply Air Total Heating Energy";
            public const string Lighting = "Zone Lights Electric Energy";
            public const string WindowRadiation = "Zone Windows Total Transmitted Solar Radiation Energy";
        }
    }
}

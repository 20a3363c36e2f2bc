/*
 * Holds EnergyPlus output variable names, written as they appear in the .eso data dictionary
 * without units; Equipment and HotWater hold the same text.
 */
namespace Umi.Bia.EnergyPlus;

public class VariableNames {
    public const string Cooling = "Zone Ideal Loads Supply Air Total Cooling Energy";
    public const string Equipment = "Water Use Equipment Heating Energy";
    public const string Heating = "Zone Ideal Loads Supply Air Total Heating Energy";
    public const string HotWater = "Water Use Equipment Heating Energy";
    public const string Lighting = "Zone Lights Electric Energy";
    public const string Temperature = "Zone Operative Temperature";
}

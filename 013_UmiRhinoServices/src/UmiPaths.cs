/*
 * Fixed, get-only Windows install paths for the external simulation tools and the default Radiance
 * library.
 */
namespace Umi.RhinoServices;

public static class UmiPaths
{
    public static string EnergyPlus { get; } = @"C:\Umi\EnergyPlusV8-4-0";
    public static string Daysim { get; } = @"C:\umi\Daysim";
    public static string Radiance { get; } = @"C:\umi\Radiance";
    public static string DefaultRadianceLibrary { get; } = @"C:\Umi\default-libraries\DefaultRadianceLibrary.rad";
}

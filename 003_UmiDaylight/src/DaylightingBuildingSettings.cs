/*
 * Holds per-building daylighting inputs as UMI settings and defaults: floor-to-floor height, a
 * strict flag, an envelope meshing value and one window-to-wall ratio per compass side.
 * ToUrbanDaylightSettings copies each value one-to-one into the library's BuildingSettings. Each
 * DefaultValue attribute matches its property initializer, so change both together.
 */
using System.ComponentModel;
using Umi.Core;
using UrbanDaylightLib;

namespace Umi.Daylight
{
	public class DaylightingBuildingSettings : SettingsObject
	{
		public override string Id { get; set; }

		[UmiSetting(IsNumeric = true)]
		[DefaultValue(3.0)]
		public double FloorToFloorHeight { get; set; } = 3;

		/// <summary>
		/// The only setting flagged non-numeric, since it is a boolean.
		/// </summary>
		[UmiSetting(IsNumeric = false)]
		public bool FloorToFloorStrict { get; set; }

		[UmiSetting(IsNumeric = true)]
		[DefaultValue(1.0)]
		public double Envr { get; set; } = 1;

		[UmiSetting(IsNumeric = true)]
		[DefaultValue(0.4)]
		public double WindowToWallRatioN { get; set; } = 0.4;

		[UmiSetting(IsNumeric = true)]
		[DefaultValue(0.4)]
		public double WindowToWallRatioE { get; set; } = 0.4;

		[UmiSetting(IsNumeric = true)]
		[DefaultValue(0.4)]
		public double WindowToWallRatioS { get; set; } = 0.4;

		[UmiSetting(IsNumeric = true)]
		[DefaultValue(0.4)]
		public double WindowToWallRatioW { get; set; } = 0.4;

		public BuildingSettings ToUrbanDaylightSettings()
		{
			return new BuildingSettings
			{
				F2F = FloorToFloorHeight,
				F2FSTRICT = FloorToFloorStrict,
				EnvelopeMeshing = Envr,
				WWRE = WindowToWallRatioE,
				WWRN = WindowToWallRatioN,
				WWRS = WindowToWallRatioS,
				WWRW = WindowToWallRatioW
			};
		}
	}
}

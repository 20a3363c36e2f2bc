/*
 * Project-level shoebox generation parameters, each a numeric UMI setting whose initializer
 * matches its DefaultValue. BuildingSettings reads them as core depth, envelope resolution, facade
 * segment length, perimeter offset and room width.
 */
using System.ComponentModel;
using Umi.Core;

namespace Umi.Energy.Settings {
    public class ShoeboxerSettings : SettingsObject {
        public override string Id { get; set; }

        [UmiSetting(IsNumeric = true)]
        [DefaultValue(3.0)]
        public double CoreDepth { get; set; } = 3;

        [UmiSetting(IsNumeric = true)]
        [DefaultValue(1.0)]
        public double Envr { get; set; }  = 1;

        [UmiSetting(IsNumeric = true)]
        [DefaultValue(0.01)]
        public double Fdist { get; set; } = 0.01;

        [UmiSetting(IsNumeric = true)]
        [DefaultValue(3.0)]
        public double PerimeterOffset { get; set; } = 3;

        [UmiSetting(IsNumeric = true)]
        [DefaultValue(3.0)]
        public double RoomWidth { get; set; } = 3;
    }
}

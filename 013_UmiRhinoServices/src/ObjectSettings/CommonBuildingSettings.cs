/*
 * Holds the building settings common to every UMI building, keyed by a GUID that doubles as the
 * string Id. Each setting property carries UmiSettingAttribute, and most also carry a
 * DefaultValueAttribute matching their initializer. GetDefaultValue reads that attribute back from
 * a property lambda. SharedCommonUmiPropertyNames finds which UmiSetting property names another
 * settings type shares with this one, and ObjectSettingsCacheSet uses it to reject such types.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Umi.Core;

namespace Umi.RhinoServices.ObjectSettings
{
    class CommonBuildingSettings : SettingsObject
    {
        Guid guid;

        public Guid Guid
        {
            get => guid;
            set => guid = value;
        }

        public override string Id
        {
            get => guid.ToString();
            set
            {
                // TryParse writes straight into the backing field, and on failure it sets that
                // field to Guid.Empty before the exception is thrown, so a rejected Id still wipes
                // the previous GUID.
                if (!Guid.TryParse(value, out guid))
                {
                    throw new ArgumentException("Building IDs must be valid GUIDs.", nameof(value));
                }
            }
        }
        [DefaultValue(3.0)] [UmiSetting(IsNumeric = true)]
        public double? CoreDepth { get; set; } = 3.0;
        [DefaultValue("UMI Shoeboxer (default)")] [UmiSetting(IsNumeric = false)]
        public string EnergySimulatorName { get; set; } = "UMI Shoeboxer (default)";
        [DefaultValue(1.0)] [UmiSetting(IsNumeric = true)]
        public double? Envr { get; set; } = 1.0;
        [DefaultValue(0.01)] [UmiSetting(IsNumeric = true)]
        public double? Fdist { get; set; } = 0.01;
        [DefaultValue(3.0)] [UmiSetting(IsNumeric = true)]
        public double? FloorToFloorHeight { get; set; } = 3.0;
        [DefaultValue(3.0)] [UmiSetting(IsNumeric = true)]
        public double? PerimeterOffset { get; set; } = 3.0;
        [DefaultValue(3.0)] [UmiSetting(IsNumeric = true)]
        public double? RoomWidth { get; set; } = 3.0;
        [DefaultValue(0.4)] [UmiSetting(IsNumeric = true)]
        public double? WindowToWallRatioE { get; set; } = 0.4;
        [DefaultValue(0.4)] [UmiSetting(IsNumeric = true)]
        public double? WindowToWallRatioN { get; set; } = 0.4;
        [DefaultValue(0.0)] [UmiSetting(IsNumeric = true)]
        public double? WindowToWallRatioRoof { get; set; } = 0.0;
        [DefaultValue(0.4)] [UmiSetting(IsNumeric = true)]
        public double? WindowToWallRatioS { get; set; } = 0.4;
        [DefaultValue(0.4)] [UmiSetting(IsNumeric = true)]
        public double? WindowToWallRatioW { get; set; } = 0.4;
        /// <summary>
        /// TemplateName and FloorToFloorStrict have no DefaultValueAttribute, so attribute-based
        /// default filling leaves them at null and false.
        /// </summary>
        [UmiSetting(IsNumeric = false)]
        public string TemplateName { get; set; }
        [UmiSetting(IsNumeric = false)]
        public bool FloorToFloorStrict { get; set; }

        /// <summary>
        /// Example: GetDefaultValue&lt;double&gt;(s =&gt; s.CoreDepth) unboxes the attribute's 3.0
        /// and returns 3.0. A nullable struct property without the attribute returns default(T),
        /// and an attribute value of another type makes the cast throw.
        /// </summary>
        public static T GetDefaultValue<T>(Expression<Func<CommonBuildingSettings, T?>> propertyExpr)
            where T : struct
        {
            // A lambda whose body is anything other than a bare member access, such as a method
            // call, is rejected here.
            if (!(propertyExpr.Body is MemberExpression member))
            {
                throw new ArgumentException(
                    $"Building settings default value retrieval requires an expression tree consisting of a single property expression.", nameof(propertyExpr));
            }
            if (!(member.Member is System.Reflection.PropertyInfo property))
            {
                throw new ArgumentException(
                    $"Building settings default value retrieval requires an expression tree consisting of a single property expression.", nameof(propertyExpr));
            }
            if (property.GetCustomAttribute<DefaultValueAttribute>() is DefaultValueAttribute attr)
            {
                return (T)attr.Value;
            }
            return default;
        }

        /// <summary>
        /// Matches on property name only, so a same-named property of a different type still
        /// counts; a type with no UmiSetting properties gives an empty array.
        /// </summary>
        public static string[] SharedCommonUmiPropertyNames<T>()
            => typeof(T).GetProperties()
                .Where(p => Attribute.IsDefined(p, typeof(UmiSettingAttribute)))
                .Join(
                    typeof(CommonBuildingSettings).GetProperties()
                        .Where(p => Attribute.IsDefined(p, typeof(UmiSettingAttribute))),
                    prop => prop.Name,
                    common => common.Name,
                    (prop, _) => prop.Name)
                .ToArray();
    }
}

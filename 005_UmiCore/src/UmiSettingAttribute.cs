using System;

namespace Umi.Core
{
    /// <summary>
    /// Marks a stored setting; numeric ones go to the plottable table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UmiSettingAttribute : Attribute
    {
        public bool IsNumeric { get; set; }
    }
}

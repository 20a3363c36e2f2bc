/*
 * Shows a nullable window-to-wall ratio as a percentage string, or exposes it as a plain double
 * where null becomes 0. Any other target type, and any source value that is not a double, throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Umi.RhinoMaster.Converters
{
    class WwrConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(string))
            {
                if (value == null)
                {
                    return string.Empty;
                }
                // A boxed double also matches this test, since boxing a double? with a value
                // produces a boxed double.
                if (value is double?)
                {
                    var dbl = (double?)value;
                    if (!dbl.HasValue)
                    {
                        return string.Empty;
                    }
                    // The fraction is multiplied by 100, so 0.25 is shown as "25%".
                    return $"{dbl.Value * 100.0}%";
                }
                throw new NotSupportedException("WwrConverters can only convert values of type Nullable<double>.");
            }
            else if (targetType == typeof(double))
            {
                if (value == null)
                {
                    // A missing ratio reads as 0.0, so a null value and an explicit zero look the
                    // same to the target.
                    return 0.0;
                }
                if (value is double?)
                {
                    var dbl = (double?)value;
                    return dbl ?? 0.0;
                }
                throw new NotSupportedException("WwrConverters can only convert values of type Nullable<double>.");
            }
            else
            {
                throw new NotSupportedException("WwrConverters can only convert to strings or doubles.");
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A double is returned unchanged, and boxing makes it assignable to double?. String
            // input, for example from the percentage text, is not accepted here.
            if (value is double && targetType == typeof(double?))
            {
                return value;
            }
            throw new NotSupportedException("WwrConverters can only convert back doubles to Nullable<double>kvp.");
        }
    }
}

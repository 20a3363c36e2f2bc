/*
 * Sums every value of the named data series, returning 0 when the object has no such series.
 */
using System.Linq;
using Umi.Core;

namespace Umi.Bia.Extensions
{
    public static class UmiObjectExtensions
    {
        public static double Total(this IUmiObject obj, string metricName)
        {
            if (!obj.Data.TryGetValue(metricName, out var series))
                return 0;
            
            return series.Data.Sum();
        }
    }
}

using System.Collections.Generic;

namespace EmbodiedUmi.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// The yearly series are cumulative, so a year past the last stored one reads the last value.
        /// </summary>
        public static double ItemOrLast(this IList<double> list, int index) => index < list.Count ? list[index] : list[list.Count - 1];
    }
}

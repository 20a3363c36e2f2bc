/*
 * Combines several equal-length time series step by step into one series. AverageLists takes the
 * mean at each step, and ToKwhArray takes the sum converted from joules to kWh and divided by a
 * COP. Both size their output from the first series.
 */
using System.Collections.Generic;
using System.Linq;

namespace Umi.Bia.EnergyPlus;

public static class EnumerableExtensions {
    public static IEnumerable<double> AverageLists(this IReadOnlyList<double>[] series) {
        var averages = new double[series[0].Count];
        for (int t = 0; t < series[0].Count; t++) {
            for (int i = 0; i < series.Length; i++) {
                averages[t] += series[i][t];
            }
        }

        return averages.Select(x => x / series.Length);
    }

    public static double[] ToKwhArray(this IReadOnlyList<double>[] seriesInJoules, double cop = 1.0) {
        var kWHs = new double[seriesInJoules[0].Count];
        for (int t = 0; t < seriesInJoules[0].Count; t++) {
            for (int i = 0; i < seriesInJoules.Length; i++) {
                // 3.6E+06 J is 1 kWh; for example, 7.2E+06 J with cop 2 gives 1 kWh.
                kWHs[t] += seriesInJoules[i][t] / 3.6E+06 / cop;
            }
        }

        return kWHs;
    }
}

using System.Text.RegularExpressions;

namespace ShoeboxerLib;

/// <summary>An item that gives k-means its own vector.</summary>
public interface IKMeansClusterable
{
    double[] VectorToClusterOn();
}

/// <summary>The facade direction a sensor faces.</summary>
public enum Orientation { North, East, South, West }

public enum Unit { J }

public enum TimeResolution { Month }

/// <summary>How sensors are grouped before clustering.</summary>
public enum ClusterSchema { PerBuilding, PerOrientation }

/// <summary>
/// Orders strings naturally: runs of digits compare by value, so "SAMPLE2" sorts before "SAMPLE10".
/// </summary>
public class NumericComparer : IComparer<string>
{
    public int Compare(string x, string y)
    {
        // Splitting on a captured group keeps the digit runs at the odd indices.
        var a = Regex.Split(x ?? "", @"(\d+)");
        var b = Regex.Split(y ?? "", @"(\d+)");
        for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
        {
            string p = a[i], q = b[i];
            if (i % 2 == 1)
            {
                p = p.TrimStart('0');
                q = q.TrimStart('0');
                if (p.Length != q.Length) return p.Length.CompareTo(q.Length);
            }
            int c = string.CompareOrdinal(p, q);
            if (c != 0) return c;
        }
        return a.Length.CompareTo(b.Length);
    }
}

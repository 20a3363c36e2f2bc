namespace Umi.RhinoMaster;

public static class EnumerableExtensions
{
    /// <summary>
    /// The item as a sequence of one.
    /// </summary>
    public static IEnumerable<T> Yield<T>(this T item)
    {
        yield return item;
    }
}

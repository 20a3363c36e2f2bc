namespace Umi.RhinoServices.Conversion;

/// <summary>
/// This is a mapped type. Represents either a path (string) or an object (e.g.
/// a manager or definition).
/// </summary>
internal class PathOrObject<T>
    where T : class
{
    public static PathOrObject<T> Path(string path) => new(path);
    public static PathOrObject<T> Object(T parsed) => new(parsed);

    #region Implicit cast operators
    /// <summary>
    /// These casts let callers pass either a path string or a loaded object wherever this type is
    /// expected.
    /// </summary>
    public static implicit operator PathOrObject<T>(string path) => PathOrObject<T>.Path(path);

    public static implicit operator PathOrObject<T>(T parsed) => PathOrObject<T>.Object(parsed);
    #endregion

    private PathOrObject(string path)
    {
        this.path = path;
    }

    private PathOrObject(T parsed)
    {
        this.parsed = parsed;
    }

    /// <summary>
    /// A loaded object is returned as is and extract is never called; otherwise the path is loaded
    /// again on every call.
    /// </summary>
    public T GetObject(Func<string, ICollection<string>, T> extract, ICollection<string> warnings)
        => parsed ?? extract(this.path, warnings);
        
    private readonly string path;
    private readonly T? parsed;
}

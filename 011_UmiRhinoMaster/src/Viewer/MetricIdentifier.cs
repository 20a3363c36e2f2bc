namespace Umi.RhinoMaster.Viewer
{
    /// <summary>
    /// Names a stored data series; equal when the names are.
    /// </summary>
    public class MetricIdentifier
    {
        public MetricIdentifier(string name) => Name = name;

        public string Name { get; }

        public override bool Equals(object obj) => obj is MetricIdentifier m && m.Name == Name;
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
    }
}

// Stand-in for Grasshopper (the component host): data trees and their paths.
using System.Collections;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel.Data
{
    /// <summary>The address of a branch, e.g. {0;1}.</summary>
    public class GH_Path
    {
        public GH_Path(params int[] indices) { Indices = indices.ToArray(); }
        public int[] Indices { get; }
        public override bool Equals(object obj) => obj is GH_Path p && p.Indices.SequenceEqual(Indices);
        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        IList GetBranch(int index);
    }

    /// <summary>Branches of items, each under its own path, kept in the order they were first appended to.</summary>
    public class GH_Structure<T> : IGH_Structure
    {
        readonly List<GH_Path> paths = new();
        public IList<GH_Path> Paths => paths;
        public List<List<T>> Branches { get; } = new();
        public int PathCount => paths.Count;
        public int DataCount => Branches.Sum(b => b.Count);
        public IList GetBranch(int index) => Branches[index];

        internal List<T> EnsurePath(GH_Path path)
        {
            var i = paths.IndexOf(path);
            if (i >= 0) return Branches[i];
            paths.Add(path);
            Branches.Add(new List<T>());
            return Branches[Branches.Count - 1];
        }

        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void Clear() { paths.Clear(); Branches.Clear(); }
    }
}

namespace Grasshopper
{
    /// <summary>The tree scripts and components fill with plain values.</summary>
    public class DataTree<T> : GH_Structure<T>
    {
        public void Add(T data, GH_Path path) => Append(data, path);
        public void AddRange(IEnumerable<T> data, GH_Path path) => AppendRange(data, path);
    }
}

// Stand-in for QuickGraph (QuickGraph API), handing on to QuikGraph
using QuikGraph;

namespace QuickGraph
{
    public struct STaggedEdge<TVertex, TTag> : IEdge<TVertex>
    {
        public STaggedEdge(TVertex source, TVertex target, TTag tag) { Source = source; Target = target; Tag = tag; }
        public TVertex Source { get; }
        public TVertex Target { get; }
        public TTag Tag { get; }
    }

    public class UndirectedGraph<TVertex, TEdge> : QuikGraph.UndirectedGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> { }

    public static class GraphExtensions
    {
        public static UndirectedGraph<TVertex, TEdge> ToUndirectedGraph<TVertex, TEdge>(this IEnumerable<TEdge> edges) where TEdge : IEdge<TVertex>
        {
            var graph = new UndirectedGraph<TVertex, TEdge>();
            graph.AddVerticesAndEdgeRange(edges);
            return graph;
        }
    }
}

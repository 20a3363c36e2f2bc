// Stand-in for QuickGraph (QuickGraph API), handing on to QuikGraph
using QuikGraph;

namespace QuickGraph.Algorithms.ShortestPath
{
    public class UndirectedDijkstraShortestPathAlgorithm<TVertex, TEdge> where TEdge : IEdge<TVertex>
    {
        private readonly QuikGraph.Algorithms.ShortestPath.UndirectedDijkstraShortestPathAlgorithm<TVertex, TEdge> algo;

        public UndirectedDijkstraShortestPathAlgorithm(UndirectedGraph<TVertex, TEdge> graph, Func<TEdge, double> edgeWeights)
        {
            algo = new QuikGraph.Algorithms.ShortestPath.UndirectedDijkstraShortestPathAlgorithm<TVertex, TEdge>(graph, edgeWeights);
        }

        public void SetRootVertex(TVertex root) => algo.SetRootVertex(root);
        public void Compute() => algo.Compute();
        public bool TryGetDistance(TVertex vertex, out double distance) => algo.TryGetDistance(vertex, out distance);
    }
}

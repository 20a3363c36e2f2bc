using System;
using System.Collections.Generic;
using System.Linq;
using QuickGraph;
using QuickGraph.Algorithms.ShortestPath;
using Rhino.Geometry;

namespace Umi.Mobility
{
	// upon instantiation you can't specify other parameters. 
	// set a network's parameters with the add/remove methods, and it will mark the graph as dirty if they
	// change
	internal class Network
	{
        private readonly double eps;
		private readonly HashSet<Point3d> departurePoints = new HashSet<Point3d>();
		private readonly HashSet<Point3d> destinations = new HashSet<Point3d>();
		private readonly HashSet<Line> streets = new HashSet<Line>();

        /// <summary>
        /// Null means the graph must be rebuilt; every add or remove sets it back to null.
        /// </summary>
        private UndirectedGraph<int, STaggedEdge<int, double>> graph = null;
		/// <summary>
		/// Vertex ids in the graph are indices into this array.
		/// </summary>
		private Point3d[] nodes;
        private Dictionary<Point3d, Point3d> projections;
        private List<Point3d> intersections;
		private LineCurve[] blocks;
        private readonly object graphLock = new object();

        public Network(double eps)
        {
            this.eps = eps;
        }

		public IEnumerable<LineCurve> Blocks { get { return blocks; } }
		public IEnumerable<Point3d> IgnoredNodes { get; private set; }
		public IEnumerable<Point3d> Intersections { get { return intersections; } }
		public int NodeCountProvided { get { return nodes.Length; } }
		public int? NodeCountGenerated { get { return graph?.VertexCount; } }
		public IEnumerable<Point3d> Nodes { get { return nodes; } }

		/// <summary>
		/// Throws until a graph exists, because nodes is only filled by a build.
		/// </summary>
		public bool HasSingletonNode
		{
			get
			{
				if (graph == null) throw new InvalidOperationException("The network node count cannot be checked until the graph has been built.");
				return nodes.Length == 1;
			}
		}

		public void AddDestination(Point3d point)
		{
			this.destinations.Add(point);
			InvalidateDestinations();
		}
		public void AddDeparturePoint(Point3d point)
		{
			this.departurePoints.Add(point);
			InvalidateDeparturePoints();
		}
		public void AddStreet(Line street)
		{
			this.streets.Add(street);
			InvalidateStreets();
		}
		public void RemoveDestination(Point3d point)
		{
			this.destinations.Remove(point);
			InvalidateDestinations();
		}
		public void RemoveDeparturePoint(Point3d point)
		{
			this.departurePoints.Remove(point);
			InvalidateDeparturePoints();
		}
		public void RemoveStreet(Line street)
		{
			this.streets.Remove(street);
			InvalidateStreets();
        }

		/// <summary>
		/// Results are lazy and come in the same order as ends, one per sink; unreachable sinks
		/// give positive infinity.
		/// </summary>
		public IEnumerable<double> Distances(Point3d start, IEnumerable<TripSink> ends)
		{
			this.BuildGraphIfNeeded();
			if (this.HasSingletonNode) throw new SingletonNodeException();

			// Each node index must be a vertex, or distances would be looked up for vertices that
			// do not exist.
			if (graph.VertexCount != nodes.Length)
				throw new InvalidOperationException($"The network graph vertex count ({graph.VertexCount}) does not equal the number of nodes the graph was created from ({nodes.Length})");

			var algo = new UndirectedDijkstraShortestPathAlgorithm<int, STaggedEdge<int, double>>(graph, e => e.Tag);

            // Departure and destination points are matched by exact value to their projections, so
            // only points added before the build are accepted.
            if (!projections.TryGetValue(start, out Point3d startActual)) throw new ArgumentException("Cannot calculate distances from a point not on the network", nameof(start));
            
			var startIndex = Util.IndexOfNear(nodes, startActual, eps);
			if (!startIndex.HasValue) throw new ArgumentException("Cannot calculate distances from a point not on the network", nameof(start));
			if (!graph.Vertices.Contains(startIndex.Value)) throw new Exception("A departure node was not on the network graph. This is an internal umi error and should be reported as a bug.");
			algo.SetRootVertex(startIndex.Value);

			try
			{
				algo.Compute();
			}
			catch(KeyNotFoundException ex)
			{
				throw new Exception("The mobility network tried to route from an invalid node", ex);
			}			
			foreach (var end in ends)
			{
                if (!projections.TryGetValue(end.Location, out Point3d endActual)) throw new ArgumentException("Cannot calculate distance to a point not on the network");

                var endIndex = Util.IndexOfNear(nodes, endActual, eps);
                if (!endIndex.HasValue) throw new ArgumentException("Cannot calculate distance to a point not on the network");

                // Vertices with no route may report double.MaxValue, which is mapped to infinity
                // so callers test a single value.
                if (!algo.TryGetDistance(endIndex.Value, out var dist)) dist = double.PositiveInfinity;
                else if (dist == double.MaxValue) dist = double.PositiveInfinity;

                yield return dist;
			}
		}

		/// <summary>
		/// Builds a graph based on the program's current state, unless one has already been built.
		/// Adding or removing departure points, destinations or streets discards the graph so that
		/// the next call rebuilds it. This is thread safe.
		/// </summary>
		public void BuildGraphIfNeeded()
        {
			// The lock stops two threads from building at once; the add and remove methods do not
			// take it.
			lock (graphLock)
			{
				if (graph != null) return;

				// All points which could be used as origin/destinations, projected onto the network
				projections = departurePoints
					.Concat(destinations)
					.ToDictionary(p => p, p => Util.ProjectToNearestLine(p, streets));

				// All points where streets cross each other
				this.intersections = Util.FindIntersections(streets.ToArray(), eps).ToList();

				// Split each street at the points of intersection
				this.blocks = streets
					.SelectMany(street => Util.MakeSegments(new LineCurve(street), intersections, eps))
					.ToArray();


				// All points on the network (streets and projections of origins/destinations)
				this.nodes = Point3d.CullDuplicates(projections.Values.Concat(intersections), this.eps);

				// LineCurve wraps native geometry, so every curve made here is disposed even if
				// the build throws.
				List<IDisposable> toDispose = new List<IDisposable>();
				try
				{
					// Split each street at the points of those projections, including destinations and
					// origins, producing a final set of fragments
					var curves = streets
						.Select(s => new LineCurve(s));
					toDispose.AddRange(curves);
					// These are lazy queries, so the later ToArray re-runs them and the curves
					// disposed are separate objects from those split.
					var split = curves
						.SelectMany(s => Util.MakeSegments(s, nodes, this.eps));
					toDispose.AddRange(split);

					// Which nodes make up each segment of the final set of fragments
					var indices = split
						.ToArray()
						.Select(s => 
						{
							var start = Util.IndexOfNear(nodes, s.Line.From, eps);
							var end = Util.IndexOfNear(nodes, s.Line.To, eps);

							return new
							{
								From = start,
								To = end,
								Length = s.Line.Length,
							};
						})
						.Where(x => x.From.HasValue && x.To.HasValue);

					// The fragments really ought to describe a graph if things are working properly.
					var edges = indices
						.Select(x => new STaggedEdge<int, double>(x.From.Value, x.To.Value, x.Length))
						.ToArray();

					graph =  edges.ToUndirectedGraph<int, STaggedEdge<int, double>>();
					// Nodes that touch no edge; they are absent from the graph, which then fails
					// the vertex count check in Distances.
					IgnoredNodes = Enumerable.Range(0, nodes.Length)
						.Except(edges
							.SelectMany(e => new int[] { e.Source, e.Target }))
						.Select(index => nodes[index]);
				}
				finally
				{
					toDispose.ForEach(d => d.Dispose());
				}
			}
		}

		private void InvalidateDeparturePoints() => graph = null;
		private void InvalidateDestinations() => graph = null;
		private void InvalidateStreets() => graph = null;
	}
}

/*
 * Static steps of a mobility run. LocateAmenities gathers the trip sinks for each amenity, and
 * SetupDepartureBuildings wraps buildings that have a centroid. GenerateAndAttachTrips then routes
 * each building over the shared Network in parallel, filling each building's per-amenity
 * destination slots with the nearest reachable sinks. The two penalty methods score a square
 * neighbourhood around a building's start point, one from the average street block length and one
 * from the number of intersections inside it.
 */
using Rhino.Geometry;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Umi.Mobility.Amenities;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.Mobility
{
	internal static class Simulation
	{
        /// <summary>
        /// Builds a box centred on the building's start point, with the given side length along all
        /// three axes. It averages the lengths of the network blocks that lie fully inside the box
        /// and maps longer averages to larger penalties. If no block lies inside, the penalty is 0.
        /// </summary>
        public static double CalculateBlockLengthPenalty(DepartureBuilding building, double neighborhoodSideLengthInMeters, Network n)
        {
            var centroid = building.StartPoint;

			var neighborhoodBase = new Plane(centroid, Vector3d.ZAxis);
			var halfBoxSide = new Interval(-neighborhoodSideLengthInMeters / 2, neighborhoodSideLengthInMeters / 2);
			var neighborhood = new Box(neighborhoodBase, halfBoxSide, halfBoxSide, halfBoxSide);

            // Box(plane, curve) is the block's bounding box in the neighbourhood's plane, so a
            // block that crosses the box edge is left out.
            var segmentsAround = n.Blocks.Where(s=>neighborhood.Contains(new Box(neighborhoodBase,s)));

            if (!segmentsAround.Any()) return 0;

            var averageLength = segmentsAround.Average(s => s.GetLength());

            // For example, an average of 170 fails the 195 and 180 tests and passes the 165 test,
            // giving 0.03. Averages of 120 or less give 0.
            if (averageLength > 195) return 0.05;
            if (averageLength > 180) return 0.04;
            if (averageLength > 165) return 0.03;
            if (averageLength > 150) return 0.02;
            if (averageLength > 120) return 0.01;

			return 0;
		}

        /// <summary>
        /// Counts the network intersection points inside the same kind of box, and gives smaller
        /// penalties for denser grids. For example, 100 intersections give 0.03, 200 or more give
        /// 0, and fewer than 60 give 0.05.
        /// </summary>
        public static double CalculateIntersectionDensityPenalty(DepartureBuilding building, double neighborhoodSideLengthInMeters, Network network)
        {
            var centroid = building.StartPoint;

            var neighborhoodBase = new Plane(centroid, Vector3d.ZAxis);
            var halfBoxSide = new Interval(-neighborhoodSideLengthInMeters / 2, neighborhoodSideLengthInMeters / 2);
            var neighborhood = new Box(neighborhoodBase, halfBoxSide, halfBoxSide, halfBoxSide);

            var intersectionCount = network.Intersections
                .Count(neighborhood.Contains);

            if (intersectionCount >= 200) return 0;
            if (intersectionCount >= 150) return 0.01;
            if (intersectionCount >= 120) return 0.02;
            if (intersectionCount >= 90) return 0.03;
            if (intersectionCount >= 60) return 0.04;

			return 0.05; // 59 is 0.05
        }

		/// <summary>
		/// Runs over the buildings in parallel, so the Network is shared across threads. The graph
		/// build inside Distances is done under the network's lock. Any exception thrown in the
		/// loop, including a start point that is not on the network, comes out wrapped in an
		/// AggregateException.
		/// </summary>
		public static void GenerateAndAttachTrips(
			ICollection<DepartureBuilding> departureBuildings,
			Dictionary<Amenity, IList<TripSink>> amenities,
            Network n,
            double eps)
		{
            try
            {
                departureBuildings
                    .AsParallel()
                    .ForAll(b =>
                        {
                            if (b.Destinations == null)
                                throw new ArgumentException("A departure building has no attached amenities profile");

                            foreach (var kvp in amenities)
                            {
                                var amenity = kvp.Key;
                                var targets = kvp.Value;

                                if (b.Destinations.TryGetValue(amenity, out Destination[] destinations))
                                {
                                    // Distances yields one value per target in the same order, so
                                    // Zip pairs each distance with its sink. Unreachable sinks are
                                    // dropped. Only the nearest sink of each generating object is
                                    // kept, so a park with many edge sinks counts once. The result
                                    // is sorted nearest first.
                                    var closest = n.Distances(b.StartPoint, targets)
                                        .Zip(targets, (dist, target) => new Destination { Distance = dist, Sink = target })
                                        .Where(dest => !double.IsPositiveInfinity(dest.Distance))
                                        .GroupBy(dest => dest.Sink.GeneratingObjectId)
                                        .Select(g => g.OrderBy(x => x.Distance).First())
                                        .OrderBy(x => x.Distance);

                                    // Fills the slots from index 0. If fewer objects are reachable
                                    // than there are slots, the remaining slots keep their earlier
                                    // contents.
                                    int dn = 0;
                                    foreach (var d in closest.Take(destinations.Length))
                                        destinations[dn++] = d;
                                }
                            }
                        });
			}
			catch (AggregateException ex)
			{
				// The messages are written to the Rhino command line before the exception is
				// rethrown unchanged.
				Rhino.RhinoApp.WriteLine("umi mobility: The following errors occurred during trip generation:");
				foreach (var exception in ex.InnerExceptions) Rhino.RhinoApp.WriteLine(exception.Message);
				throw;
			}
		}

		public static Dictionary<Amenity, IList<TripSink>> LocateAmenities(IEnumerable<Amenity> amenities, Rhino.RhinoDoc doc)
		{
			var result = new Dictionary<Amenity, IList<TripSink>>();
			var comparer = new PointComparer(doc.ModelAbsoluteTolerance);
			// Park boundaries are read only if some amenity uses parks, and at most once. A park
			// whose boundary cannot be turned into a polyline is left out.
			var lazyParks = new Lazy<Dictionary<Guid, Line[]>>(delegate
				{
					var objs = doc.UmiSite().Parks(true);

					var curves = Util.ToCurves(objs, doc.ModelAbsoluteTolerance);
					return objs.Zip(curves, (park, bound) => new { Id = park.Id, Bound = bound })
						.Select(x =>
						{
							var result = x.Bound.TryGetPolyline(out var polyline);
							return result ? new { x.Id, Edges = polyline.GetSegments() } : null;
						})
						.Where(x => x != null)
						.ToDictionary(x => x.Id, x => x.Edges);
				});
			foreach (var amenity in amenities)
			{
				if (!amenity.UsesParks)
				{
                    result[amenity] = Util.GetSinks(doc, amenity.Name)
						.ToArray();
				}
				else
				{
					result[amenity] = lazyParks.Value
						.SelectMany(kvp =>
						{
							var id = kvp.Key;
							return kvp.Value.SelectMany(line =>
							{
								// Each boundary edge gives two sinks, its start point and its
								// midpoint. Both carry the park id, so the grouping during trip
								// generation keeps only the closer one per park.
								var unique = new TripSink { Location = line.From, GeneratingObjectId = id };
								var aggregated = new TripSink { Location = (line.From + line.To) / 2, GeneratingObjectId = id };

								return new[] { unique, aggregated };
							});
						})
						.ToArray();
				}
            }
            MobilityDisplayConduit.Instance.SetLastParkDestinations(
                    result.Where(kvp => kvp.Key.UsesParks)
                          .SelectMany(kvp => kvp.Value.Select(sink => sink.Location))
                );
            
            return result;
		}

		/// <summary>
		/// A lazy iterator: the buildings are walked again, and new DepartureBuilding objects are
		/// made, each time the result is enumerated. Buildings with no cached centroid are skipped.
		/// </summary>
		public static IEnumerable<DepartureBuilding> SetupDepartureBuildings(
            IEnumerable<Umi.RhinoServices.Buildings.IUmiBuilding> buildings,
            CentroidCache centroids,
            ICollection<Amenity> amenities)
		{
            foreach (var building in buildings)
            {
                Point3d? loc = centroids.Get(building);
				if (loc.HasValue)
				{
					var db = new DepartureBuilding(building, loc.Value);
					db.SetAmenities(amenities);
					yield return db;
				}
			}
		}

		private class PointComparer : IEqualityComparer<Point3d>
		{
			private readonly double eps;

			public PointComparer(double eps)
			{
				this.eps = eps;
			}

			public bool Equals(Point3d x, Point3d y) => x.EpsilonEquals(y, eps);
			/// <summary>
			/// Hashes the point after rounding each coordinate to the nearest whole number, so
			/// (1.4, 2.6, 0) hashes as (1, 3, 0).
			/// </summary>
			public int GetHashCode(Point3d obj)
			{
				var roundedX = Math.Round(obj.X);
				var roundedY = Math.Round(obj.Y);
				var roundedZ = Math.Round(obj.Z);

				return new Point3d(roundedX, roundedY, roundedZ).GetHashCode();
			}
		}
	}
}

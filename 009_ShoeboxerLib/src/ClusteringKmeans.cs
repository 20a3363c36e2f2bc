using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;


namespace ShoeboxerLib
{

    /// <summary>
    /// Provides helper functions for K-Means clustering of sensor data for daylighting.
    /// </summary>
    public class ClusteringKmeans
    {
        /// <summary>
        /// Caps the k-means loop for each orientation and also sets how many progress steps each
        /// orientation reports in total.
        /// </summary>
        public const int MaxIterations = 200;  // Hard-coded max number of iterations

        /// <summary>
        /// Performs K-Means clustering for each orientation separately (N, E, S, W), overcoming
        /// limitations of 1D data. Returns the reduced list of sensors which will be sampled during
        /// the simulation.
        /// </summary>
        /// <param name="BLDG">The list of buildings in this neighbourhood. </param>
        /// <param name="maxDegreeOfParallelism">Maximum number of threads to use. </param>
        /// <param name="reportCompletedSteps">An action to report progress back to the caller.</param>
        /// <param name="ct">Cancellation token to watch.</param>
        /// <returns></returns>
        public static List<Sensor> PerOrientationClusterBuildings(List<Building> BLDG, int maxDegreeOfParallelism, Action<int> reportCompletedSteps, CancellationToken ct)
        {
            // Holds one representative sensor per cluster, in the order north, east, south, west.
            List<Sensor> sensors = new List<Sensor>();
            List<Sensor> sensorsNORTH = new List<Sensor>();
            List<Sensor> sensorsSOUTH = new List<Sensor>();
            List<Sensor> sensorsEAST = new List<Sensor>();
            List<Sensor> sensorsWEST = new List<Sensor>();


            // Every sensor of every floor is scored and sorted into exactly one orientation group
            // before any clustering starts.
            foreach (Building b in BLDG)
            {
                for (int i = 0; i < b.Floors.Count; i++)
                {
                    for (int j = 0; j < b.Floors[i].Sensors.Count; j++)
                    {
                        Sensor sensor = b.Floors[i].Sensors[j];
                        // A sensor without radiation results stops the whole run, because it could
                        // not be scored.
                        if (sensor.rad == null)
                        {
                            throw new ArgumentException("Building " + b.Name + " was missing results for one of its sensors.");
                        }
                        // The cluster value is the sum of all entries in rad, for example 2.0, 3.5
                        // and 4.5 give 10.0, so each sensor is clustered on a single number.
                        double CLUSTERVAL = 0;
                        foreach (double val in sensor.rad)//Esum calculation in Mean radiation
                        {
                            CLUSTERVAL = CLUSTERVAL + val;
                        }
                        //Classify sensors based on Orientation
                        sensor.CLUSTERVAL = CLUSTERVAL;
                        sensor.setOrientation();

                        if (sensor.Orient == Orientation.East)
                        {
                            sensorsEAST.Add(sensor);
                        } else if (sensor.Orient == Orientation.South)
                        {
                            sensorsSOUTH.Add(sensor);
                        } else if (sensor.Orient == Orientation.West)
                        {
                            sensorsWEST.Add(sensor);
                        } else
                        {
                            sensorsNORTH.Add(sensor);
                        }

                    }
                }
            }

            // Cluster 1: Northward facing Sensors
            KMeansResults<Sensor> resultN = null, resultS = null, resultE = null, resultW = null;
            // BLDG[0] is reached only when some building has sensors, so an empty building list
            // returns an empty list. Sampling rates are taken from the first building only and
            // apply to all buildings.
            try
            {
                if (sensorsNORTH.Count > 0)
                {
                    // The sampling rate is the cluster count, so it is also the number of sensors
                    // this orientation contributes.
                    resultN = KMeans.Cluster(sensorsNORTH.ToArray(), clusterCount: BLDG[0].Settings.SamplingRateN, maxIterations: MaxIterations, reportCompletedSteps: (ii) => { reportCompletedSteps(ii); }, maxDegreeOfParallelism: maxDegreeOfParallelism, ct: ct);
                }

                //Cluster 2: Eastward facing Sensors
                if (sensorsEAST.Count > 0)
                {
                    resultE = KMeans.Cluster(sensorsEAST.ToArray(), clusterCount: BLDG[0].Settings.SamplingRateE, maxIterations: MaxIterations, reportCompletedSteps: (ii) => { reportCompletedSteps(ii); }, maxDegreeOfParallelism: maxDegreeOfParallelism, ct: ct);
                }

                //Cluster 3: Southward facing Sensors
                if (sensorsSOUTH.Count > 0)
                {
                    resultS = KMeans.Cluster(sensorsSOUTH.ToArray(), clusterCount: BLDG[0].Settings.SamplingRateS, maxIterations: MaxIterations, reportCompletedSteps: (ii) => { reportCompletedSteps(ii); }, maxDegreeOfParallelism: maxDegreeOfParallelism, ct: ct);
                }

                //Cluster 4: Westward facing Sensors
                if (sensorsWEST.Count > 0)
                {
                    resultW = KMeans.Cluster(sensorsWEST.ToArray(), clusterCount: BLDG[0].Settings.SamplingRateW, maxIterations: MaxIterations, reportCompletedSteps: (ii) => { reportCompletedSteps(ii); }, maxDegreeOfParallelism: maxDegreeOfParallelism, ct: ct);

                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the caller can stop, instead of it being logged like
                // other failures.
                throw;
            }
            catch (Exception e)
            {
                // All four calls share one try block, so a failure logs once and is then passed
                // on to the caller instead of returning a partial sensor list.
                Rhino.RhinoApp.WriteLine("KMeans.Cluster failed" + e.Message);
                throw;
            }

            // Extract data from result for each cluster
            int cnt = 0; // Lets each cluster increment the Cluster ID to remain unique.
            // cnt runs on across orientations so cluster IDs stay unique. With 3 north and 2 east
            // clusters, north gets 0 to 2 and east gets 3 and 4.
            if (resultN != null)
            {


                Rhino.RhinoApp.WriteLine("TotalSquaredDistanceN: " + resultN.TotalDistance);
                assignClusterID(ref resultN, ref cnt);
                // Centroid values are indices into the array passed to Cluster, which is why they
                // index the matching orientation list.
                foreach (int index in resultN.Centroids)
                {
                    sensors.Add(sensorsNORTH[index]);
                }
            }
            if (resultE != null)
            {
                Rhino.RhinoApp.WriteLine("TotalSquaredDistanceE: " + resultE.TotalDistance);
                assignClusterID(ref resultE, ref cnt);
                foreach (int index in resultE.Centroids)
                {
                    sensors.Add(sensorsEAST[index]);
                }
            }
            if (resultS != null)
            {
                Rhino.RhinoApp.WriteLine("TotalSquaredDistanceS: " + resultS.TotalDistance);
                assignClusterID(ref resultS, ref cnt);
                foreach (int index in resultS.Centroids)
                {
                    sensors.Add(sensorsSOUTH[index]);
                }
            }
            if (resultW != null)
            {
                Rhino.RhinoApp.WriteLine("TotalSquaredDistanceW: " + resultW.TotalDistance);
                assignClusterID(ref resultW, ref cnt);
                foreach (int index in resultW.Centroids)
                {
                    sensors.Add(sensorsWEST[index]);
                }
            }

            return sensors;
        }

        /// <summary>
        /// Writes the running ID onto every member sensor and advances it once per cluster,
        /// including empty clusters.
        /// </summary>
        private static void assignClusterID(ref KMeansResults<Sensor> result, ref int cnt)
        {
            for (int i = 0; i < result.Clusters.Length; i++)
            {
                for (int j = 0; j < result.Clusters[i].Length; j++)
                {
                    result.Clusters[i][j].CLUSTERID = cnt;
                }
                cnt++;
            }
        }

        /// <summary>A k-means sample point</summary>
        public class KMpt
        {
            /// <summary>ID value associated with point</summary>
            public Int32 Id { get; set; }

            /// <summary>
            /// Marked properties become the vector dimensions when a KMpt is clustered through
            /// reflection.
            /// </summary>
            [KMeansValueAttribute]
            public Double X { get; set; }

            [KMeansValueAttribute]
            public Double Y { get; set; }

            [KMeansValueAttribute]
            public Double Z { get; set; }

            /// <summary>Empty ctor</summary>
            public KMpt()
            {
                // -1 marks an unset point.
                Id = -1;
                X = -1.0; Y = -1.0; Z = -1.0;
            }

            /// <summary>ctor, taking X, Y and Z coords as args</summary>
            public KMpt(Double _x, Double _y, double _z)
            {
                Id = -1;
                X = _x; Y = _y; Z = _z;
            }

            /// <summary>ctor, taking Id, X, Y and Z coords as args</summary>
            public KMpt(Int32 _id, Double _x, Double _y, double _z)
            {
                Id = _id;
                X = _x; Y = _y; Z = _z;
            }
        }

        /// <summary>
        /// Custom attribute class to allow mapping of attributes to clustering values
        /// Use this attribute to denote which item properties are clusterable.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public sealed class KMeansValueAttribute : Attribute { }

        /// <summary>
        /// Custom KMeans clustering class.
        /// </summary>
        public static class KMeans
        {
            /// <summary>
            /// Converts the items into vectors, reading every public property marked with the KMeansValue attribute.
            /// Arrays of doubles are used as they are.
            /// </summary>
            private static double[][] ConvertEntitiesUsingAttribute<T>(T[] items)
            {
                var type = typeof(T);
                var data = new List<double[]>();

                // A double[] item is used directly as its own vector.
                if (type.IsArray && type.IsAssignableFrom(typeof(double[])))
                {
                    foreach (T item in items)
                    {
                        data.Add((double[])(object)item);
                    }
                    return data.ToArray();
                }

                // The same getter list is used for every item, so every vector has the same length
                // and dimension order.
                var getters = new List<MethodInfo>();
                var attributeType = typeof(KMeansValueAttribute);
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (property.GetCustomAttributes(attributeType, false).OfType<KMeansValueAttribute>().Any())
                    {
                        MethodInfo getter = property.GetGetMethod();
                        if (getter == null)
                        {
                            throw new InvalidOperationException("No public getter for property '" + property.Name + "'. All properties marked with the KMeansValueAttribute must have a public getter");
                        }
                        if (!property.PropertyType.IsAssignableFrom(typeof(double)) &&
                            !property.PropertyType.IsAssignableFrom(typeof(int)) &&
                            !property.PropertyType.IsAssignableFrom(typeof(float)) &&
                            !property.PropertyType.IsAssignableFrom(typeof(long)) &&
                            !property.PropertyType.IsAssignableFrom(typeof(decimal)) &&
                            !property.PropertyType.IsAssignableFrom(typeof(short)))
                        {
                            throw new InvalidOperationException("Property type '" + property.PropertyType.Name + "' for property '" + property.Name + "' cannot be assigned to System.Double. ");
                        }
                        getters.Add(getter);
                    }
                }

                foreach (T item in items)
                {
                    var values = new List<double>(getters.Count);
                    foreach (MethodInfo getter in getters)
                    {
                        values.Add(Convert.ToDouble(getter.Invoke(item, null)));
                    }
                    data.Add(values.ToArray());
                }
                return data.ToArray();
            }

            /// <summary>
            /// Converts the items into vectors using their own conversion.
            /// </summary>
            private static double[][] ConvertEntitiesUsingInterface<T>(IEnumerable<T> items) where T : IKMeansClusterable
            {
                return items.Select(item => item.VectorToClusterOn()).ToArray();
            }

            /// <summary>
            /// Performs K-Means clustering over the input data and generates the number of clusters requested
            /// </summary>
            /// <typeparam name="T">Type of the collection to cluster. These items will be returned in 2D array index over in the resulting KMeansResult structure</typeparam>
            /// <param name="items">Items to cluster</param>
            /// <param name="clusterCount">Number of clusters to generate</param>
            /// <param name="maxIterations">Maximum number of iterations to run</param>
            /// <param name="reportCompletedSteps">Function that gets called each time a step of the computation is completed.</param>
            /// <param name="calculateDistanceFunction">Custom delegate for clustering distance calculation. If left null, Squared Euclidean Distance will be used for calculation.</param>
            /// <param name="randomSeed">Seed value for the random initial clustering.</param>
            /// <param name="ct">Cancellation token to watch.</param>
            /// <returns>KMeansResult structure containing the clustering matches.</returns>
            public static KMeansResults<T> Cluster<T>(T[] items,
                                                        int clusterCount,
                                                        int maxIterations,
                                                        Action<int> reportCompletedSteps,
                                                        KMeansCalculateDistanceDelegate calculateDistanceFunction = null,
                                                        int randomSeed = 0,
                                                        int[] initialCentroidIndices = null,
                                                        int maxDegreeOfParallelism = 1,
                                                        CancellationToken ct = default(CancellationToken)
                                                        )
            {
                double[][] data;

                // The interface conversion takes priority over attributes when a type provides
                // both.
                if (typeof(IKMeansClusterable).IsAssignableFrom(typeof(T)))
                {
                    // If they all derive from IKMeansClusterable, then cast them to an array of those
                    // so that structures with source access that implement the interface can
                    // override that conversion.
                    data = ConvertEntitiesUsingInterface(items.Cast<IKMeansClusterable>());
                }
                else
                {
                    // otherwise attempt to convert each item into a double[] using reflection properties
                    // with getters marked with the KMeansValue attribute
                    data = ConvertEntitiesUsingAttribute(items);
                }

                // Empty input is rejected here. Callers with possibly empty groups must check
                // first.
                if (!data.Any()) { throw new ArgumentException("No data to cluster", "data"); }

                // if null, set to default
                if (calculateDistanceFunction == null)
                {
                    // if data is one dimensional, clustering can use the absolute difference as distance, otherwise
                    // use squared euclidean distance
                    if (data[0].Length == 1)
                    {
                        // With one dimension the distance is the absolute difference, for example
                        // 2 and 5 give 3. TotalDistance is then a sum of absolute differences.
                        calculateDistanceFunction = CalculateDistance1D;
                    }
                    else
                    {
                        calculateDistanceFunction = CalculateSquaredDistance;
                    }
                }

                // set to true, so we'll iterate at least once
                var clusteringSetChanged = true;
                var numIterations = 0;
                double squaredDistance = 0;

                int dataLength = data.Length;
                int dimensions = data[0].Length;

                // The start is a random cluster for each item. With the default seed 0 this is
                // repeatable across runs.
                int[] clustering = InitializeClustering(dataLength, clusterCount, randomSeed);
                double[][] means = CreateMatrix(clusterCount, dimensions);
                int[] centroidIdx = new int[clusterCount]; // index of the point closest to each centroid.

                // Initial indices are used only when there is exactly one per cluster. Otherwise
                // they are ignored and the random start stands.
                if (initialCentroidIndices != null && initialCentroidIndices.Length == clusterCount)
                {
                    //User has specified the vectors that should be used as initial centroids.
                    centroidIdx = initialCentroidIndices;
                    AssignClustering(data, clustering, centroidIdx, clusterCount, calculateDistanceFunction, maxDegreeOfParallelism);
                }

                // Stops once an assignment pass moves no item, or after maxIterations passes.
                while (clusteringSetChanged && numIterations < maxIterations)
                {
                    ct.ThrowIfCancellationRequested();
                    int[] clusterItemCount;
                    squaredDistance = CalculateClusteringInformation(data, clustering, ref means, ref centroidIdx, clusterCount, out clusterItemCount, calculateDistanceFunction);
                    clusteringSetChanged = AssignClustering(data, clustering, centroidIdx, clusterCount, calculateDistanceFunction, maxDegreeOfParallelism);
                    numIterations++;
                    reportCompletedSteps(1);
                }

                // Tops up progress so every call reports maxIterations steps in total, however
                // early it converged.
                reportCompletedSteps(maxIterations - numIterations);

                // make sure we have the most up to to date info
                squaredDistance = CalculateClusteringInformation(data, clustering, ref means, ref centroidIdx, clusterCount, out int[] clusterCounts, calculateDistanceFunction);
                T[][] clusters = new T[clusterCount][];
                for (int i = 0; i < clusters.Length; i++)
                {
                    clusters[i] = new T[clusterCounts[i]];
                }
                int[] clusterCounter = new int[clusterCount];
                for (int i = 0; i < clustering.Length; i++)
                {
                    // Items keep their input order inside each cluster.
                    clusters[clustering[i]][clusterCounter[clustering[i]]] = items[i];
                    clusterCounter[clustering[i]]++;
                }

                return new KMeansResults<T>(clusters, means, centroidIdx, squaredDistance);
            }

            /// <summary>
            /// Randomly assigns cluster for each data item, seeded with the given value
            /// </summary>
            /// <param name="numData"></param>
            /// <param name="clusterCount"></param>
            /// <param name="seed"></param>
            /// <returns></returns>
            private static int[] InitializeClustering(int numData, int clusterCount, int seed)
            {
                // Seeding fixes the sequence, so the same seed and size give the same start.
                var rand = new Random(seed);
                var indices = new int[numData];
                for (int i = 0; i < numData; i++)
                {
                    indices[i] = rand.Next(0, clusterCount);
                }
                return indices;
            }

            /// <summary>
            /// Creates a matrix of doubles array[rows][columns] with columns inited to 0
            /// </summary>
            /// <param name="rows"></param>
            /// <param name="columns"></param>
            /// <returns></returns>
            private static double[][] CreateMatrix(int rows, int columns)
            {
                var matrix = new double[rows][];
                for (int i = 0; i < matrix.Length; i++)
                {
                    matrix[i] = new double[columns];
                }
                return matrix;
            }

            /// <summary>
            /// Calculates the total squared distance and count for each cluster
            /// </summary>
            /// <param name="data"></param>
            /// <param name="clustering"></param>
            /// <param name="means"></param>
            /// <param name="clusterItemCount"></param>
            /// <param name="calculateDistanceFunction"></param>
            /// <returns></returns>
            private static double CalculateClusteringInformation(double[][] data,
                                                                 int[] clustering,
                                                                 ref double[][] means,
                                                                 ref int[] centroidIdx,
                                                                 int clusterCount,
                                                                 out int[] clusterItemCount,
                                                                 KMeansCalculateDistanceDelegate calculateDistanceFunction)
            {
                // Means are zeroed and rebuilt from scratch on every call, not updated
                // incrementally.
                clusterItemCount = new int[clusterCount];

                // Calculate cluster means 
                foreach (double[] m in means)
                {
                    for (int i = 0; i < m.Length; i++)
                    {
                        m[i] = 0;
                    }
                }
                for (int i = 0; i < data.Length; i++)
                {
                    var vector = data[i];
                    var currentClusterIdx = clustering[i];
                    clusterItemCount[currentClusterIdx]++;
                    for (int j = 0; j < vector.Length; j++)
                    {
                        // for each value at data[i] (which represents each vector),
                        // add it to the mean of that cluster
                        means[currentClusterIdx][j] += vector[j];
                    }
                }

                // Calculate average by dividing by count
                for (int i = 0; i < means.Length; i++)
                {
                    for (int j = 0; j < means[i].Length; j++)
                    {
                        var count = clusterItemCount[i];
                        // An empty cluster keeps a zero mean instead of dividing by zero.
                        means[i][j] = means[i][j] / (count > 0 ? count : 1); //Avoid NaN means. 
                    }
                }

                // find the squared total distance
                double squaredDistance = 0.0;
                // have an array of closest distances, default to max to guarantee that it will be set below
                double[] closestPointCurrentCentroid = new double[clusterCount].Select(x => double.MaxValue).ToArray();
                for (int i = 0; i < data.Length; i++)
                {
                    var currentClusterIdx = clustering[i];
                    var dist = calculateDistanceFunction(data[i], means[currentClusterIdx]);
                    squaredDistance += dist;
                    // Strict less-than keeps the first item on ties. An empty cluster keeps its
                    // earlier centroid index, which is 0 before any update.
                    if (dist < closestPointCurrentCentroid[currentClusterIdx])
                    {
                        closestPointCurrentCentroid[currentClusterIdx] = dist;
                        centroidIdx[currentClusterIdx] = i;
                    }
                }
                return squaredDistance;
            }

            /// <summary>
            /// Assign each data item to the new clustering associated with the closest cluster
            /// </summary>
            /// <param name="data"></param>
            /// <param name="clustering"></param>
            /// <param name="centroidIdx"></param>
            /// <returns>Whether the clustering has changed.</returns>
            private static bool AssignClustering(double[][] data,
                                                 int[] clustering,
                                                 int[] centroidIdx,
                                                 int clusterCount,
                                                 KMeansCalculateDistanceDelegate calculateDistanceFunction,
                                                 int maxDegreeOfParallelism)
            {
                int changedCount = 0;

                var options = new System.Threading.Tasks.ParallelOptions() { MaxDegreeOfParallelism = maxDegreeOfParallelism };
                // Each iteration writes only clustering[i], and change counts are summed per
                // thread and then added with Interlocked, so threads share no counter.
                System.Threading.Tasks.Parallel.For<int>(0, data.Length, options,
                    () => 0, (i, loop, changedSoFar) =>
                    {
                        int currentClusterIdx = -1;
                        double min = Double.MaxValue;

                        for (int meanIdx = 0; meanIdx < clusterCount; meanIdx++)
                        {
                            // Items are assigned to the nearest centroid item, the member closest
                            // to each mean, not to the mean itself.
                            var dist = calculateDistanceFunction(data[i], data[centroidIdx[meanIdx]]);
                            // Strict less-than gives ties to the lower cluster index.
                            if (dist < min)
                            {
                                min = dist;
                                currentClusterIdx = meanIdx;
                            }
                        }
                        if (currentClusterIdx != -1 && clustering[i] != currentClusterIdx)
                        {
                            changedSoFar = changedSoFar + 1;
                            clustering[i] = currentClusterIdx; // update cluster item is assigned to
                        }

                        return changedSoFar;
                    },
                changedSoFar => System.Threading.Interlocked.Add(ref changedCount, changedSoFar)
                );

                // True if at least one item moved to another cluster.
                return changedCount > 0;
            }
            private static double CalculateSquaredDistance(double[] point, double[] centroid)
            {
                double squaredDistance = 0.0;
                for (var i = 0; i < point.Length; i++)
                {
                    var diff = centroid[i] - point[i];
                    squaredDistance += (diff * diff);
                }
                return squaredDistance;
            }

            private static double CalculateDistance1D(double[] point, double[] centroid)
            {
                return Math.Abs(centroid[0] - point[0]);
            }

        }

        /// <summary>
        /// Contains results of KMean clustering operation.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class KMeansResults<T>
        {
            /// <summary>
            /// T[clusterCount][]. The items in each cluster calculated
            /// </summary>
            public T[][] Clusters { get; private set; }

            /// <summary>
            /// double[clusterCount][VectorLength]. The mean calculated for each cluster. Same array length as each vector in the input.
            /// </summary>
            public double[][] Means { get; private set; }

            /// <summary>
            /// int[clusterCount]. Each item corresponds index of point closest to the centroid (mean) calculated for that cluster.
            /// </summary>
            public int[] Centroids { get; private set; }

            /// <summary>
            /// Total squared distance of each item in cluster to its mean.
            /// </summary>
            public double TotalDistance { get; private set; }

            public KMeansResults(T[][] clusters, double[][] means, int[] centroids, double totalDistance)
            {
                Clusters = clusters;
                Means = means;
                Centroids = centroids;
                TotalDistance = totalDistance;
            }
        }

        /// <summary>
        /// Distance delegate function defined where the method takes two double arrays, the point and the calculated cluster point, and returns the distance as a double.
        /// </summary>
        /// <param name="point">Point to find cluster distance</param>
        /// <param name="centroid">Point values at current cluster mean</param>
        /// <returns>Distance of centroid point to cluster point</returns>
        public delegate double KMeansCalculateDistanceDelegate(double[] point, double[] centroid);
    }
}

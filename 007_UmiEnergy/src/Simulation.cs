/*
 * Runs an energy simulation for the visible buildings. It builds one scene mesh from the building,
 * blockage and ambient shading geometry, and groups buildings by matching shoebox settings. It
 * then creates simulation buildings and a thermal network, runs rtrace, clusters the radiation
 * samples and solves the thermal models. Execute does all of this in one pass and returns every
 * building group together. ExecuteCheckpointed repeats the stages for each batch cut with the
 * project's maximum batch size and yields each simulated group as soon as it finishes. Every stage
 * goes through RunWithNotifications, which resets the shared progress reporter, so the stages
 * report one after another on the same bar.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Umi.Energy.BasiliskInterop;
using Umi.Energy.Extensions;
using Umi.Energy.Settings;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;
using ArchsimLib;
using ArchsimLib.Objects;
using Umi.RhinoServices.Progress;
using Umi.RhinoServices.Context;
using ShoeboxerLib;
using ShoeboxerLib.Extensions;

namespace Umi.Energy
{
    /// <summary>
    /// Holds no per-run state other than IsLastBatchInProgress, so that flag is only meaningful
    /// while an ExecuteCheckpointed enumeration is running.
    /// </summary>
    internal class Simulation
    {
        /// <summary>
        /// Lower bound on clusters per settings group once a group has more buildings than this.
        /// Groups at or below it get one cluster per building.
        /// </summary>
        private const int MinClusterCount = 10;

        /// <summary>
        /// Set by ExecuteCheckpointed at the start of each batch. It becomes true only when the
        /// batch being processed is the final one in the list of grouped buildings.
        /// </summary>
        public bool IsLastBatchInProgress { get; private set; }

        public IEnumerable<BuildingGroup> Execute(
            UmiContext context,
            List<Brep> blockage,
            List<Brep> ambientShading,
            int coreCount,
            IProgressReporter progressReporter,
            CancellationToken ct)
        {
            // The template library comes from UmiContext.Current, not from the context argument.
            // It is converted to the ArchsimLib form and its zone constructions are verified
            // before any geometry work starts.
            var templateLibrary = UmiContext.Current?.TemplateLibrary ?? throw new InvalidOperationException("An energy simulation cannot be run when there is no active template library.");
            var archsimLib = templateLibrary.Convert();
            archsimLib.VerifyZoneConstructions();

            // Used as the tick count for the per-building stages. Every visible building is
            // expected to advance the bar by one step in each of them.
            var buildingCount = context.Buildings.Visible.Count();

            // The scene takes one tick per input solid: buildings, then blockage, then ambient
            // shading. Any building without a solid brep aborts the run before the try block, so
            // the scene is never left undisposed.
            var scene = RunWithNotifications(
                progressReporter,
                "Creating scene mesh...",
                () => "Created scene mesh.",
                "Shoeboxer: Creating scene mesh",
                buildingCount + blockage.Count + ambientShading.Count,
                reportCompletedSteps => context.Buildings.Visible
                    .Select(b => b.Geometry.AsSolidBrep()
                        ?? throw new Exception($"UMI internal error: Building {b.Id} does not have solid geometry."))
                    .Concat(blockage)
                    .Concat(ambientShading)
                    .CreateScene(() => reportCompletedSteps(1)));

            try
            {
                // Disposes the scene as soon as cancellation is requested, so later stages that
                // still use it stop early. The finally block disposes it again on normal
                // completion or on an exception.
                ct.Register(() => scene.Dispose());
                var allShoeboxerSettings = context.GetSettingsSnapshot<ShoeboxerSettings>().All;
                // Called without a maximum size, so each settings group is passed to ChunkBalanced
                // with int.MaxValue.
                var groupedBuildings = GroupBuildings(context.Buildings.Visible, allShoeboxerSettings);

                // ToList forces the lazy parallel query inside this stage. Without it, the
                // buildings would be created, and their progress ticks reported, later in the
                // network stage after the reporter had been reset.
                var buildings = RunWithNotifications(
                    progressReporter,
                    $"Creating simulation building geometry models...",
                    () => $"Created simulation building geometry models.",
                    $"Creating simulation geometry models",
                    buildingCount,
                    reportCompletedSteps => CreateShoeboxerBuildings(
                        groupedBuildings,
                        GetClusterCount(context.ProjectSettings.ShoeboxRatio),
                        () => reportCompletedSteps(1),
                        ct)
                    .ToList());

                CityModel city = RunWithNotifications(
                    progressReporter,
                    $"Creating thermal network and sensors...",
                    () => $"Created thermal network and sensors.",
                    $"Creating thermal network and sensors",
                    buildingCount,
                    reportCompletedSteps => SB_MakeNetwork.Run(
                        buildings,
                        blockage,
                        scene,
                        archsimLib,
                        () => reportCompletedSteps(1),
                        ct));

                // Stops between the network and radiation stages. The solver settings and the
                // rtrace run are skipped if cancellation arrived during network creation.
                ct.ThrowIfCancellationRequested();
                // Settings are attached only after the network exists. The radiation and thermal
                // stages read them from the city, so this must come before SB_RadCluster is
                // created.
                city.setCont = CreateShoeboxerSettings(context, coreCount);
                var stopwatch = Stopwatch.StartNew();

                var radCluster = RunWithNotifications(
                    progressReporter,
                    $"Running rtrace...",
                    () => $"rtrace completed.",
                    $"Running rtrace",
                    1,
                    reportCompletedSteps =>
                    {
                        try
                        {
                            // rtrace reports no progress of its own, because its Progress<int> is
                            // discarded. The single tick is spent up front and the bar switches to
                            // indeterminate for the duration.
                            reportCompletedSteps(1);
                            progressReporter.IsProgressIndeterminate = true;
                            var radCluster = new SB_RadCluster(city, false);
                            radCluster.Run(new Progress<int>(), ct, fullPostprocess: true);
                            return radCluster;
                        }
                        finally
                        {
                            // Runs even when rtrace throws or is cancelled, so the bar never stays
                            // stuck in indeterminate mode.
                            progressReporter.IsProgressIndeterminate = false;
                        }
                    });

                // The tick budget is 200 × 4 per building group, which is 800 ticks for each
                // group. The end message is built after clustering, so the stopwatch covers both
                // rtrace and clustering.
                radCluster = RunWithNotifications(
                    progressReporter,
                    $"Clustering radiation samples...",
                    () => $"Sampling and clustering completed in {stopwatch.Elapsed.TotalMinutes}m",
                    $"Clustering radiation",
                    city.BuildingGroups.Count * 200 /* (samplePoints, directions) */ * 4 /* (win, wall, ground, sky) */,
                    reportCompletedSteps =>
                    {
                        radCluster.Cluster(reportCompletedSteps, ct, fullPostprocess: true);
                        // Shoebox weights are computed from the clustering just done, so this call
                        // has to follow Cluster.
                        radCluster.shoeboxWeights();
                        progressReporter.IsProgressIndeterminate = false;
                        return radCluster;
                    });

                ct.ThrowIfCancellationRequested();

                var solver = new SB_SolverShared2(city, false, null);
                solver.buildTModelsAndShoeboxesForOutput(true);

                // Total ticks for the thermal stage are one per thermal model across all groups.
                // For example, groups holding 3 and 5 models give 8 ticks. A group whose model set
                // is null stops the run here rather than inside the solver.
                var totalSteps = city.BuildingGroups.Sum(bg => bg.ThermalModels?.Count ?? throw new Exception("UMI energy internal error: A building group had a null thermal model set."));
                return RunWithNotifications(
                    progressReporter,
                    $"Simulating thermal models...",
                    () => $"Completed thermal model simulation.",
                    $"Simulating thermal models",
                    totalSteps,
                    reportCompletedSteps =>
                    {
                        // The solver advances the bar once per thermal model. The same
                        // city.BuildingGroups, now holding results, are returned to the caller.
                        solver.Run(
                            city.BuildingGroups.SelectMany(bg => bg.ThermalModels),
                            WindowBehaviorEnergyPlus.singlePane,
                            () => reportCompletedSteps(1),
                            ct);

                        return city.BuildingGroups;
                    });
            }
            finally
            {
                scene?.Dispose();
            }
        }

        /// <summary>
        /// An iterator method, so nothing here runs until the caller starts enumerating. The
        /// template check, scene creation and batching all happen on the first MoveNext. The
        /// finally block runs when enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<BuildingGroup> ExecuteCheckpointed(
            UmiContext context,
            List<Brep> blockage,
            List<Brep> ambientShading,
            int coreCount,
            IProgressReporter progressReporter,
            CancellationToken ct)
        {
            // Passed to GroupBuildings as the chunk size, so large settings groups are simulated
            // as several separate batches.
            var maxBatchSize = context.ProjectSettings.MaxEnergySimulationBatchSize;

            var templateLibrary = UmiContext.Current?.TemplateLibrary ?? throw new InvalidOperationException("An energy simulation cannot be run when there is no active template library.");
            var archsimLib = templateLibrary.Convert();
            archsimLib.VerifyZoneConstructions();

            // Built once so each batch can reuse the other buildings' breps as obstructions.
            // ToDictionary throws if two visible buildings share an Id.
            var buildingBreps = context.Buildings.Visible.ToDictionary(
                b => b.Id,
                b => b.Geometry.AsSolidBrep()
                    ?? throw new Exception($"UMI internal error: Building {b.Id} does not have solid geometry."));

            var scene = RunWithNotifications(
                progressReporter,
                "Creating scene mesh...",
                () => "Created scene mesh.",
                "Shoeboxer: Creating scene mesh",
                context.Buildings.Visible.Count() + blockage.Count + ambientShading.Count,
                reportCompletedSteps => context.Buildings.Visible
                    .Select(b => b.Geometry.AsSolidBrep()
                        ?? throw new Exception($"UMI internal error: Building {b.Id} does not have solid geometry."))
                    .Concat(blockage)
                    .Concat(ambientShading)
                    .CreateScene(() => reportCompletedSteps(1)));

            try
            {
                ct.Register(() => scene.Dispose());
                var allShoeboxerSettings = context.GetSettingsSnapshot<ShoeboxerSettings>().All;
                // Materialised so Count is known up front for the "(i/n)" labels and for detecting
                // the last batch.
                var groupedBuildings = GroupBuildings(context.Buildings.Visible, allShoeboxerSettings, maxBatchSize).ToList();
                var buildingGroupIndex = 0;

                foreach (var buildingGroup in groupedBuildings)
                {
                    // The index is incremented before the comparison. With 3 batches, the flag is
                    // false for batches 1 and 2 and true for batch 3.
                    IsLastBatchInProgress = ++buildingGroupIndex == groupedBuildings.Count;
                    var progress = $"{buildingGroup.Item2.TemplateName} ({buildingGroupIndex}/{groupedBuildings.Count})";

                    // Each batch is wrapped in a single-element sequence, so
                    // CreateShoeboxerBuildings treats it as one group with its own group id and
                    // cluster count.
                    var buildings = RunWithNotifications(
                        progressReporter,
                        $"Creating simulation building geometry models...",
                        () => $"Created simulation building geometry models",
                        $"{progress} | Creating simulation geometry models",
                        buildingGroup.Item1.Count,
                        reportCompletedSteps => CreateShoeboxerBuildings(
                            Enumerable.Repeat(buildingGroup, 1),
                            GetClusterCount(context.ProjectSettings.ShoeboxRatio),
                            () => reportCompletedSteps(1),
                            ct)
                        .ToList());

                    var city = RunWithNotifications(
                        progressReporter,
                        $"Creating thermal network and sensors...",
                        () => $"Created thermal network and sensors.",
                        $"{progress} | Creating thermal network and sensors",
                        buildingGroup.Item1.Count,
                        onStepComplete =>
                        {
                            // Ids of the buildings simulated in this batch. They are excluded from
                            // the obstruction list so that a building does not also appear as its
                            // own blockage.
                            var simulatedBuildingIds = buildingGroup.Item1
                                .Select(x => x.Item1.Id)
                                .ToHashSet();

                            // The breps of all visible buildings outside this batch, followed by
                            // the blockage geometry. The list is passed to SB_MakeNetwork where
                            // Execute passes only the blockage. Ambient shading is not added here;
                            // it is only part of the shared scene.
                            var breps = buildingBreps
                                .Where(kvp => !simulatedBuildingIds.Contains(kvp.Key))
                                .Select(kvp => kvp.Value)
                                .Concat(blockage)
                                .ToList();

                            var result = SB_MakeNetwork.Run(
                                buildings,
                                breps,
                                scene,
                                archsimLib,
                                () => { },
                                ct);

                            // A batch must produce exactly one building group. Zero groups or
                            // several both fall through to the exception.
                            if (result.BuildingGroups.Count == 1)
                            {
                                return result;
                            }

                            throw new Exception("UMI internal error: An energy simulation checkpoint city had more than one building group.");
                        });

                    ct.ThrowIfCancellationRequested();
                    city.setCont = CreateShoeboxerSettings(context, coreCount);
                    var stopwatch = Stopwatch.StartNew();

                    var radCluster = RunWithNotifications(
                        progressReporter,
                        $"Running rtrace...",
                        () => $"rtrace completed.",
                        $"{progress} | Running rtrace",
                        1,
                        reportCompletedSteps =>
                        {
                            try
                            {
                                reportCompletedSteps(1);
                                progressReporter.IsProgressIndeterminate = true;
                                var radCluster = new SB_RadCluster(city, false);
                                radCluster.Run(new Progress<int>(), ct, fullPostprocess: true);
                                return radCluster;
                            }
                            finally
                            {
                                progressReporter.IsProgressIndeterminate = false;
                            }
                        });

                    radCluster = RunWithNotifications(
                        progressReporter,
                        $"Clustering radiation samples...",
                        () => $"Sampling and clustering completed in {stopwatch.Elapsed.TotalMinutes}m",
                        $"{progress} | Clustering radiation",
                        1 * 200 /* (samplePoints, directions) */ * 4 /* (win, wall, ground, sky) */,
                        reportCompletedSteps =>
                        {
                            radCluster.Cluster(reportCompletedSteps, ct, fullPostprocess: true);
                            radCluster.shoeboxWeights();
                            progressReporter.IsProgressIndeterminate = false;
                            return radCluster;
                        });

                    ct.ThrowIfCancellationRequested();

                    var solver = new SB_SolverShared2(city, false, null);
                    solver.buildTModelsAndShoeboxesForOutput(true);

                    var totalSteps = city.BuildingGroups.Sum(bg => bg.ThermalModels?.Count ?? throw new Exception("UMI energy internal error: A building group had a null thermal model set."));
                    var simulatedBuildingGroup = RunWithNotifications(
                        progressReporter,
                        $"Simulating thermal models...",
                        () => $"Completed thermal model simulation.",
                        $"{progress} | Simulating thermal models",
                        totalSteps,
                        reportCompletedSteps =>
                        {
                            solver.Run(
                                city.BuildingGroups.SelectMany(bg => bg.ThermalModels),
                                WindowBehaviorEnergyPlus.singlePane,
                                () => reportCompletedSteps(1),
                                ct);

                            // Single matches the one-group check made after network creation.
                            return city.BuildingGroups.Single();
                        });

                    progressReporter.Status.Report($"{progress} | Completed");
                    // Yielding here lets the caller handle each finished group before the next
                    // batch starts. If the caller stops enumerating, the remaining batches are
                    // never simulated.
                    yield return simulatedBuildingGroup;
                }
            }
            finally
            {
                scene?.Dispose();
            }
        }

        /// <summary>
        /// Validates the project inputs and builds the solver settings. It throws before returning
        /// if the project name, weather file path or weather file name is missing, or if the
        /// Radiance files are absent.
        /// </summary>
        private static SolverSettingsContainer CreateShoeboxerSettings(UmiContext context, int coreCount)
        {
            if (context.ProjectName is null)
            {
                throw new InvalidOperationException("The project has no set name, so an energy simulation cannot be run.");
            }

            if (context.WeatherFilePath is null)
            {
                throw new InvalidOperationException("The project weather file is unset, so no energy simulation can be run.");
            }

            if (context.WeatherFileName is null)
            {
                throw new InvalidOperationException("The project weather file is unset or unparseable, so no energy simulation can be run.");
            }

            // Clamps the core count to 1–511. For example, 0 becomes 1 and 1000 becomes 511.
            if (coreCount < 1)
            {
                coreCount = 1;
            }
            // Radiance does not support more than 511 cores on Windows
            else if (coreCount > 511)
            {
                coreCount = 511;
            }

            var projectName = context.ProjectName.Replace(" ", "_");
            var generateHourlyData = context.ProjectSettings.GenerateHourlyEnergyResults;
            var projectDirectory = Path.Combine(@"C:\umi\temp\energy", projectName);
            var shoeboxerSettings = new SolverSettingsContainer()
            {
                DegreeOfParallelism = coreCount,
                RadiancePath = UmiPaths.Radiance,
                DaysimPath = UmiPaths.Daysim,
                RadianceMaterialLib = UmiPaths.DefaultRadianceLibrary,
                WeatherFilePath = context.WeatherFilePath,
                WeatherFileName = context.WeatherFileName,
                ProjectName = projectName,
                ProjectDirectory = projectDirectory,
                tmSettings = new ThermalModelSettingsContainer
                {
                    GroundTemperature = context.ProjectSettings.GroundTemperatureInDegreesCelsius.ToString(),
                    LaunchSettings = new ArchsimLib.LauncherSettings
                    {
                        EPDIR = UmiPaths.EnergyPlus,
                        PROJNAME = projectName,
                        WORKDIR = projectDirectory
                    },
                    OutputResolution = generateHourlyData ? "Hourly" : "Monthly",
                    // Thermal comfort reads the operative temperature at each timestep.
                    OperativeTemperatureResolution = generateHourlyData && context.ProjectSettings.ThermalComfortEnabled ? "Timestep" : null
                }
            };

            // Throw friendly errors for a few common problems
            if (!File.Exists(shoeboxerSettings.RadianceMaterialLib))
            {
                // Checked after the settings are built, so the paths tested are exactly the ones
                // the solver will use.
                throw new Exception("The Radiance material library could not be found. Please repair your umi installation and contact support if the problem persists.");
            }

            // Tests for rayinit.cal in the lib folder under the Radiance path, as a sign that the
            // Radiance .cal files are installed.
            if (!File.Exists(Path.Combine(shoeboxerSettings.RadiancePath, "lib", "rayinit.cal")))
            {
                throw new Exception("One or more Radiance .cal files could not be found. Please repair your umi installation and contact support if the problem persists.");
            }

            return shoeboxerSettings;
        }

        /// <summary>
        /// Returns a function from group size to cluster count. Groups larger than MinClusterCount
        /// get the ratio times the size, but never fewer than 10 clusters. With a ratio of 0.2:
        /// size 8 gives 8, size 30 gives max(10, 6) = 10, and size 100 gives 20. Math.Round uses
        /// banker's rounding, so a ratio of 0.25 on size 50 gives 12.5, which rounds to 12.
        /// </summary>
        private static Func<int, int> GetClusterCount(double clusterRatio)
        {
            return groupSize =>
            {
                // There's no point in splitting a small group of buildings into multiple clusters, so
                // if the group size is less than or equal to the min cluster count, we just use an
                // identity function for the number of clusters to use.
                if (groupSize <= MinClusterCount)
                {
                    return groupSize;
                }

                return (int)Math.Round(Math.Max(MinClusterCount, clusterRatio * groupSize));
            };
        }

        /// <summary>
        /// Matches buildings to settings by comparing the building Id as a string with the settings
        /// Id. As a LINQ inner join, this drops buildings with no settings and repeats a building
        /// once for each settings entry with the same Id. The index i is the position in the joined
        /// sequence, assigned before grouping, and it travels with each building. Grouping uses
        /// BuildingSettings' own equality, and each group is then split by ChunkBalanced with
        /// maxGroupSize.
        /// </summary>
        private static IEnumerable<(List<(IUmiBuilding Building, int Index)> BuildingGroup, BuildingSettings Settings)> GroupBuildings(IEnumerable<IUmiBuilding> buildings, IEnumerable<ShoeboxerSettings> settings, int maxGroupSize = int.MaxValue)
        {
            return buildings
                .Join(
                    settings,
                    b => b.Id.ToString(), // this is weird but we don't have any other way to match building to settings
                    s => s.Id,
                    (b, s) => (Building: b, Settings: new BuildingSettings(b, s)))
                .Select((x, i) => (x.Building, x.Settings, i))
                .GroupBy(x => x.Settings)
                .SelectMany(group => group.ToList()
                    .ChunkBalanced(maxGroupSize)
                    .Select(chunk => (chunk.Select(x => (x.Building, x.i)).ToList(), group.Key)));
        }

        /// <summary>
        /// Returns a lazy parallel query: nothing is built until the result is enumerated. Each
        /// settings group gets a fresh Guid and its own cluster count, and every building in the
        /// group shares both.
        /// </summary>
        private static IEnumerable<Building> CreateShoeboxerBuildings(
            IEnumerable<(List<(IUmiBuilding Building, int i)> BuildingGroup, BuildingSettings Settings)> groupedBuildings,
            Func<int, int> groupSizeToClusterCount,
            Action onBuildingComplete,
            CancellationToken ct)
        {
            // Create all of the building groups
            return groupedBuildings.SelectMany(g =>
            {
                var groupId = Guid.NewGuid().ToString();
                var numClusters = groupSizeToClusterCount(g.BuildingGroup.Count);
                var groupSettings = g.Settings.ToBuilderSettingsContainer(numClusters);

                return g.BuildingGroup.Select(x =>
                {
                    // The breps are taken again from the building geometry here. A building
                    // without a solid brep throws ArgumentException, which the parallel query
                    // surfaces when the result is enumerated.
                    Brep brep = x.Building.Geometry.AsSolidBrep()
                        ?? throw new ArgumentException($"UMI internal error: Building '{x.Building.Name}' does not have solid brep geometry");
                    return (Geometry: brep, x.Building.Name, GroupId: groupId, Index: x.i, x.Building.Id, Settings: groupSettings);
                });
            })
            .AsParallel()
            .Select(x =>
            {
                // Buildings are constructed in parallel, so onBuildingComplete can be called from
                // several threads at once. The output order is not guaranteed, and the carried
                // Index and Id identify each building instead.
                var building = new Building(x.Geometry, x.Name, x.GroupId, x.Index, x.Id.ToString(), x.Settings, ct);
                onBuildingComplete();
                return building;
            });
        }

        /// <summary>
        /// Wraps one pipeline stage. It logs the start, resets the reporter, sets its maximum and
        /// status, then passes IProgress.Report to the stage as its step callback. consoleEnd is a
        /// function so that its message, such as an elapsed time, is built only after f returns. If
        /// f throws, no end line is written.
        /// </summary>
        private static T RunWithNotifications<T>(
            IProgressReporter progressReporter,
            string consoleBegin,
            Func<string> consoleEnd,
            string status,
            int maxTicks,
            Func<Action<int>, T> f)
        {
            RhinoApp.WriteLine("UMI energy: " + consoleBegin);
            progressReporter.Reset();
            progressReporter.SetMaxTicks(maxTicks);
            progressReporter.Status.Report("Shoeboxer: " + status);
            var result = f(progressReporter.IProgress.Report);
            RhinoApp.WriteLine("UMI energy: " + consoleEnd());
            return result;
        }
    }
}

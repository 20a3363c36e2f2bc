/*
 * Runs one EnergyPlus simulation per visible building in parallel and stores the results in the
 * context. Simulate(context, shading, ct) takes a one-slot semaphore, checks the stored task and,
 * if none is live, starts a background run; every caller during that run gets the same task back.
 * The background task converts the template library, names each building's work folder with
 * CreateBuildingTags, calls SimulateFarm for each building, then stores the results and rebuilds
 * the results cache. The overridden Simulate blocks on that task. Greenhouse mode is fixed at
 * construction and feeds both UsesWindows and each result.
 */
using ArchsimLib;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Umi.Bia.Results;
using Umi.Core;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Progress;
using Umi.Bia.Extensions;
using Umi.Bia.EnergyPlus;
using Umi.Energy.BasiliskInterop;
using Umi.RhinoServices;

namespace Umi.Bia
{
    public class FarmSimulator : EnergySimulator
    {
        /// <summary>
        /// Its initial count of 1 makes it a mutex around reading and replacing CurrentSimulation,
        /// both in Simulate and in the task's cleanup.
        /// </summary>
        private readonly SemaphoreSlim simulationLock = new SemaphoreSlim(1);
        private Task<CreatedFarmSimulationResults[]> currentSimulation;
        public string SimulatorName = "HARVEST Closed Farm Simulator (no windows)";
        public bool isGreenHouse = false;
        /// <summary>
        /// isGreenHouse becomes true only for the exact name "HARVEST Greenhouse Simulator"; any
        /// other string, including the default, gives closed-farm mode.
        /// </summary>
        public FarmSimulator(string SimulatorName = "HARVEST Closed Farm Simulator (no windows)")
        {
            this.SimulatorName = SimulatorName;
            if (this.SimulatorName == "HARVEST Greenhouse Simulator")
            {
                isGreenHouse = true;
            }
        }
        /// <summary>
        /// Every assignment raises IsRunningChanged; assigning null reports false, because
        /// IsSimulationRunning treats a null task as not running.
        /// </summary>
        private Task<CreatedFarmSimulationResults[]> CurrentSimulation
        {
            get => currentSimulation;
            set
            {
                currentSimulation = value;
                IsRunningChanged?.Invoke(this, IsSimulationRunning);
            }
        }

        public event EventHandler<bool> IsRunningChanged;

        public static FarmSimulator Instance { get; } = new FarmSimulator("HARVEST Closed Farm Simulator (no windows)");

        public Task<CreatedFarmSimulationResults[]> Simulate(
            UmiContext context,
            IEnumerable<Brep> shading,
            CancellationToken ct)
        {
            // If ct is cancelled while waiting for the semaphore, this throws
            // OperationCanceledException and no run is started.
            simulationLock.Wait(ct);
            try
            {
                // A new run starts only when none is stored or the stored one has ended, as a run
                // cancelled before it started never clears itself. Otherwise the existing task is
                // returned unchanged.
                if (CurrentSimulation == null || CurrentSimulation.IsCompleted)
                {
                    CurrentSimulation = Task.Run(() =>
                    {
                        try
                        {
                            Rhino.RhinoApp.WriteLine("Harvest: Beginning simulations");

                            var workspace = context.CreateProjectTempDir();
                            var lib = Conversion.Convert(context.TemplateLibrary);

                            var tags = CreateBuildingTags(context.Buildings.Visible);
                            // The degree of parallelism comes from ParallelismSettings.Current,
                            // not from the parallelismSettings argument of the override. Any item
                            // that is not a HarvestBuilding, including null, throws and fails the
                            // whole query. Cancelling ct ends the query with
                            // OperationCanceledException.
                            var simulations = context.Buildings.Visible
                                .Select(HarvestBuilding.TryCreate)
                                .AsParallel()
                                .WithDegreeOfParallelism(ParallelismSettings.Current.AvailableCores)
                                .WithCancellation(ct)
                                .SelectMany(building => building is not HarvestBuilding
                                    ? throw new Exception("Building was not constructed by Harvest: Farm Definition")
                                    : new[] { SimulateFarm(building, context, lib, shading, Path.Combine(workspace, tags[building.Building] ?? $"{building.Building.Id}"), ct) })
                                .ToArray();
                            Rhino.RhinoApp.WriteLine("Harvest: All simulations complete. Saving results...");

                            var schedules = new List<double>();

                            context.StoreObjects(simulations.Cast<IUmiObject>().ToArray());
                            ResultsCache.Instance.RebuildFrom(context);
                            Rhino.RhinoApp.WriteLine("Harvest: Results saved.");

                            return simulations.ToArray();
                        }
                        finally
                        {
                            // The cleanup waits for the semaphore, so it cannot interleave with
                            // Simulate's check. Simulate holds the semaphore until it has read
                            // CurrentSimulation for its return value, so whenever this cleanup
                            // runs, the null is written after the task was stored.
                            simulationLock.Wait();
                            CurrentSimulation = null;
                            simulationLock.Release();
                        }
                    }, ct);
                }
                else
                {
                    Rhino.RhinoApp.WriteLine("Harvest: Simulation already running, waiting for results...");
                }

                return CurrentSimulation;
            }
            finally
            {
                simulationLock.Release();
            }
        }

        /// <summary>
        /// One EnergyPlus run per farm in its own folder; the folder's name is the run's name.
        /// </summary>
        private CreatedFarmSimulationResults SimulateFarm(HarvestBuilding farm, UmiContext context, Library lib, IEnumerable<Brep> shading, string workDir, CancellationToken ct)
        {
            var building = farm.Building;
            // CreateDirectory returns an existing folder without error, so a rerun with the same
            // tag reuses that path.
            var model = building.ThermalModel(lib, context.Scene(shading, building), Directory.CreateDirectory(workDir).FullName, Path.GetFileName(workDir));
            EnergyPlusRun.Execute(UmiPaths.EnergyPlus, model.WriteIdf(), context.WeatherFilePath, true, null, null, ct);
            // A missing floor-to-floor distance or occupancy is passed as 0.
            return model.LoadResults(building.Id, building.Name, farm.Vegetable, building.Template.Core,
                building.FloorToFloorDistanceActual ?? 0, building.Occupancy ?? 0, isGreenHouse);
        }

        public override bool IsLastBatchInProgress => false;

        public bool IsSimulationRunning => currentSimulation?.IsCompleted == false;

        public override string Name => SimulatorName;

        public override bool UsesWindows => isGreenHouse;

        /// <summary>
        /// The caller blocks until the shared run ends, or joins a run that is already going.
        /// thermalBoundaries, parallelismSettings and progressReporter are not passed on, and
        /// faults surface from Result as AggregateException.
        /// </summary>
        public override EnergySimulationResults[] Simulate(UmiContext context,
            IEnumerable<Brep> shading,
            IEnumerable<Brep> thermalBoundaries,
            ParallelismSettings parallelismSettings,
            IProgressReporter progressReporter,
            CancellationToken token)
        {
            return Simulate(context, shading, token).Result.Cast<EnergySimulationResults>().ToArray();
        }

        /// <summary>
        /// Each building's folder name is its Name alone when no other building shares that name,
        /// otherwise Name-Id. For example, two buildings named Farm get Farm-&lt;Id&gt; each, while
        /// a lone Shed stays Shed. A lone building with a null Name maps to null, which the caller
        /// replaces with its Id.
        /// </summary>
        private Dictionary<IUmiBuilding, string> CreateBuildingTags(IEnumerable<IUmiBuilding> buildings) => buildings
            .GroupBy(b => b.Name)
            .SelectMany(bs =>
            {
                var bsA = bs.ToArray();
                return bsA.Length != 1
                    ? bsA.Select(b => new KeyValuePair<IUmiBuilding, string>(b, $"{b.Name}-{b.Id}"))
                    : new[] { new KeyValuePair<IUmiBuilding, string>(bsA[0], bsA[0].Name) };
            })
            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }
}

/*
 * Runs a shoebox-based energy simulation for an UMI context and turns each simulated building
 * group into per-building hourly energy results. Both public entry points go through
 * SimulateGeneric, which starts a Simulation (plain or checkpointed), clears earlier display
 * shoeboxes, shoebox weights and comfort regions, and then passes the building groups to a
 * processor supplied by the caller. That processor calls ProcessSimulatedBuildingGroup for each
 * group, which appends meshes, weights and optional comfort regions to shared stores before
 * yielding results. The purge must run before processing, because processing only appends to those
 * stores.
 */
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Progress;
using Umi.RhinoServices.Validation;
using Umi.RhinoServices.Validation.Rules;

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;

using Umi.Energy.EnergyPlus;

using ShoeboxerLib;

using Rhino;
using Rhino.Geometry;

using Mesh = Rhino.Geometry.Mesh;

namespace Umi.Energy
{
    public class ShoeboxerSimulator : EnergySimulator
    {
        /// <summary>
        /// Reports false until SimulateGeneric has run at least once; after that it reads the flag
        /// of the most recently started Simulation.
        /// </summary>
        private Func<bool> isLastBatchInProgress = () => false;

        public override bool IsLastBatchInProgress => isLastBatchInProgress();

        public override string Name => "UMI Shoeboxer (default)";

        /// <summary>
        /// A new rule array is built on every access.
        /// </summary>
        public override IEnumerable<IBuildingValidationRule> ValidationRules => new IBuildingValidationRule[]
        {
            new UnassignedTemplateValidationRule(),
            new NonPositiveFloorCountValidationRule()
        };

        public override void OnResultsPurged() => EnergyPlugIn.Instance.Results.Clear();

        /// <summary>
        /// The processor forces every group and building into one array, so all results are
        /// computed before this returns.
        /// </summary>
        public override EnergySimulationResults[] Simulate(
            UmiContext context, IEnumerable<Brep> shading, IEnumerable<Brep> thermalBoundaries,
            ParallelismSettings parallelismSettings, IProgressReporter progressReporter, CancellationToken ct) =>
            SimulateGeneric(
                context, shading, thermalBoundaries, parallelismSettings, progressReporter, ct, runCheckpointed: false,
                (buildingGroups, saveThermalComfortRegions, thermalModelResultsCache, b) =>
                    buildingGroups.SelectMany(bg => ProcessSimulatedBuildingGroup(bg, context, saveThermalComfortRegions, thermalModelResultsCache)).ToArray());

        /// <summary>
        /// Groups are processed lazily, one array per group, as the caller enumerates the outer
        /// sequence.
        /// </summary>
        public override IEnumerable<EnergySimulationResults[]> SimulateInSubsets(
            UmiContext context, IEnumerable<Brep> shading, IEnumerable<Brep> thermalBoundaries,
            ParallelismSettings parallelismSettings, IProgressReporter progressReporter, CancellationToken ct) =>
            SimulateGeneric(
                context, shading, thermalBoundaries, parallelismSettings, progressReporter, ct, runCheckpointed: true,
                (buildingGroups, saveThermalComfortRegions, thermalModelResultsCache, ct) =>
                    buildingGroups.Select(bg =>
                    {
                        // Cancellation is checked between groups, so a group that is already
                        // running finishes before the request takes effect.
                        ct.ThrowIfCancellationRequested();
                        return ProcessSimulatedBuildingGroup(bg, context, saveThermalComfortRegions, thermalModelResultsCache).ToArray();
                    }));

        private static double[] extractVariable(EnergyPlusVariable[] variables, string name)
        {
            // SingleOrDefault throws if two variables share the name; no match gives null, and
            // that result series is then left null.
            var variable = variables.SingleOrDefault(v => v.Name == name);
            if (variable == null)
                return null;

            // Divides joules by 3,600,000 to give kWh; for example, 7,200,000 J becomes 2 kWh.
            return variable.Values.Select(j => j / 3600000).ToArray();
        }

        private EnergySimulationResults CreateEnergySimulationResults(Guid objectId, string objectName, double totalArea, EnergyPlusVariable[] variables)
        {
            // The series are passed in this order: cooling, water heating, equipment, heating,
            // lights, window solar gain.
            var results = new EnergySimulationResults(objectId, objectName, totalArea,
                // Watts * 1 hour == Joules,
                // And Joules / 3,600,000 == kWh.
                extractVariable(variables, "Zone Ideal Loads Supply Air Total Cooling Energy"),
                extractVariable(variables, "Water Use Equipment Heating Energy"),
                extractVariable(variables, "Zone Electric Equipment Electric Energy"),
                extractVariable(variables, "Zone Ideal Loads Supply Air Total Heating Energy"),
                extractVariable(variables, "Zone Lights Electric Energy"),
                extractVariable(variables, "Zone Windows Total Transmitted Solar Radiation Energy"));

            return results;
        }

        private IEnumerable<EnergySimulationResults> ExtractEnergySimulationResults(BuildingGroup bg, ThermalModelResultsCache thermalModelResultsCache)
        {
            // This is an iterator, so GetSiteEnergy runs for a building only when that building's
            // result is enumerated.
            foreach (var building in bg.Buildings)
            {
                var variables = SimulationResultsProcessing.GetSiteEnergy(building, bg, thermalModelResultsCache);

                // Guid.Parse throws if RhinoDocID is not a valid GUID. Floor area is core plus
                // perimeter area.
                yield return CreateEnergySimulationResults(
                    Guid.Parse(building.RhinoDocID), building.Name,
                    building.geoProperties.CoreArea + building.geoProperties.PerimeterArea,
                    variables.ToArray());
            }
        }

        private IEnumerable<EnergySimulationResults> ProcessSimulatedBuildingGroup(BuildingGroup bg, UmiContext context, bool saveThermalComfortRegions, ThermalModelResultsCache cache)
        {
            var meshes = bg.ThermalModels.SelectMany(tm => tm.DisplayZones);
            // Concat plus ToList replaces the list with a new one rather than adding to the old
            // one in place.
            EnergyDisplayConduit.Instance.Shoeboxes = EnergyDisplayConduit.Instance.Shoeboxes.Concat(meshes).ToList();

            // We need to do this *before* we get the results, so that the weightings can be applied.
            RhinoApp.WriteLine("UMI energy: Extracting shoebox weights for building group " + bg.groupID + "...");
            ShoeboxWeights.ShoeboxWeightMaster.AppendShoeboxWeights(
                ShoeboxWeights.ShoeboxWeight.ExtractAll(bg, context.ProjectName));
            // The weights are saved after every group, so the saved set grows as groups are
            // processed.
            ShoeboxWeights.ShoeboxWeightMaster.SaveShoeboxWeights(context);
            RhinoApp.WriteLine($"UMI energy: Total shoebox weight count is now {ShoeboxWeights.ShoeboxWeightMaster.CurrentWeights.Count}.");

            if (saveThermalComfortRegions)
            {
                RhinoApp.WriteLine("UMI energy: Extracting thermal comfort regions for building group " + bg.groupID + "...");
                var comfortRegions = ThermalComfortRegion.ExtractAll(bg, cache);
                // The existing regions are concatenated with the new ones, so regions accumulate
                // across groups.
                ThermalComfort.SetComfortRegions(ThermalComfort.CurrentRegions.Concat(comfortRegions), true);
                RhinoApp.WriteLine($"UMI energy: Current thermal comfort region count is now {ThermalComfort.CurrentRegions.Count}.");
            }

            // The result is lazy, so the weights and regions appended above are already in place
            // when the results are read.
            return ExtractEnergySimulationResults(bg, cache);
        }

        private T SimulateGeneric<T>(
            UmiContext context, IEnumerable<Brep> shading, IEnumerable<Brep> thermalBoundaries,
            ParallelismSettings parallelismSettings, IProgressReporter progressReporter, CancellationToken ct, bool runCheckpointed,
            Func<IEnumerable<BuildingGroup>, bool, ThermalModelResultsCache, CancellationToken, T> processSimulatedBuildingGroups)
        {
            // Comfort regions are saved only when hourly results and thermal comfort are both
            // enabled.
            var saveThermalComfortRegions = context.ProjectSettings.GenerateHourlyEnergyResults && context.ProjectSettings.ThermalComfortEnabled;
            // This cache is to prevent costly repeated retrieval of some data from Basilisk shoebox-to-shoebox regardless of the number of grids.
            var thermalModelResultsCache = new ThermalModelResultsCache();

            // Progress restarts for each run.
            progressReporter.Reset();

            var simulation = new Simulation();

            // The lambda captures this Simulation, so IsLastBatchInProgress follows the current
            // run.
            isLastBatchInProgress = () => simulation.IsLastBatchInProgress;

            // Worker count is processor count minus reserved cores; for example, 8 cores with 2
            // reserved gives 6. No lower bound is applied here.
            var buildingGroups =
                runCheckpointed ?
                simulation.ExecuteCheckpointed(
                    context,
                    thermalBoundaries.ToList(),
                    shading.ToList(),
                    Environment.ProcessorCount - parallelismSettings.ReservedCoreCount,
                    progressReporter,
                    ct) :
                simulation.Execute(
                    context,
                    thermalBoundaries.ToList(),
                    shading.ToList(),
                    Environment.ProcessorCount - parallelismSettings.ReservedCoreCount,
                    progressReporter,
                    ct);

            // Clear any previous shoeboxes from display and analysis.
            EnergyDisplayConduit.Instance.Shoeboxes.Clear();

            // Purge any shoebox weightings and thermal comfort regions that may be
            // hanging around from a previous simulation. This will ensure that new results
            // are *always* consistent.

            ShoeboxWeights.ShoeboxWeightMaster.PurgeShoeboxWeights(context);
            RhinoApp.WriteLine("Purged all shoebox weights.");
            ThermalComfort.PurgeComfortRegions();
            RhinoApp.WriteLine("Purged any thermal comfort regions that existed.");

            // The same cancellation token is passed on, so the subset processor can stop between
            // groups.
            return processSimulatedBuildingGroups(buildingGroups, saveThermalComfortRegions, thermalModelResultsCache, ct);
        }
    }
}

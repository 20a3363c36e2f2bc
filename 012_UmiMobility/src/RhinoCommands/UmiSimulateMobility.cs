/*
 * Rhino command that runs the mobility simulation for chosen UMI buildings and stores per-building
 * scores. Run picks buildings (by prompt when interactive, from the current selection when
 * scripted). It builds a Network from the site's street segments, the amenity trip sinks and the
 * buildings' start points, then builds and checks the graph before generating trips. Each
 * departure building gets intersection-density and block-length penalties plus walkability and
 * bikeability scores, which replace MobilityPlugIn.Instance.Results keyed by building id before
 * saving and refreshing the display. Any exception is printed and ends the command with Failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Umi.Core;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.Mobility.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("7680CAEF-B827-40EB-8071-242F5A62FFE4")]
    public class UmiSimulateMobility : UmiCommand
    {
        public override string EnglishName => "UmiSimulateMobility";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                var selectedBuildings = (mode == RunMode.Interactive)
                    ? GetSelectedBuildingsInteractive(doc, context)
                    : GetSelectedBuildingsScripted(doc, context);

                // An empty collection, including one from a canceled prompt, ends the command with
                // Nothing.
                if (selectedBuildings.Count == 0)
                {
                    RhinoApp.WriteLine($"UMI mobility: Nothing to simulate.");
                    return Result.Nothing;
                }

                var sw = Stopwatch.StartNew();

                var profile = context.ModuleProjectSettings.Get<Amenities.AmenitiesProfile>();

                var categories = profile.Amenities;

                // The network uses the document's absolute tolerance, the same value used below to
                // turn streets into curves.
                var network = new Network(doc.ModelAbsoluteTolerance);
                

                // Each street curve is split into its segments, and every segment is added to the
                // network as a separate street.
                var streets = doc.UmiSite()
                    .Streets(true)
                    .ToCurves(doc.ModelAbsoluteTolerance)
                    .SelectMany(x => x.Segments())
                    .ToArray();

                if (!streets.Any())
                {
                    RhinoApp.WriteLine("UMI mobility: There is no defined street network. Please create one before performing mobility analysis.");
                    return Result.Nothing;
                }

                foreach (var street in streets)
                {
                    network.AddStreet(street);
                }

                // Amenity locations become destination nodes; sinks is also kept for trip
                // generation and for saving destinations at the end.
                var sinks = Simulation.LocateAmenities(categories, doc);

                foreach (var tripSink in sinks.Values.SelectMany(x => x))
                {
                    network.AddDestination(tripSink.Location);
                }

                // Departure buildings are materialized once, so the same objects receive start
                // points, trips and penalties.
                var departureBuildings = Simulation.SetupDepartureBuildings(
                    selectedBuildings, 
                    MobilityPlugIn.Instance.Centroids, 
                    categories).ToArray();

                foreach (var building in departureBuildings)
                {
                    network.AddDeparturePoint(building.StartPoint);
                }

                // The graph is built only after every street, destination and departure point has
                // been added.
                network.BuildGraphIfNeeded();

                // Ignored nodes and the node list go to the display conduit before the checks, so
                // they are drawn even when a check below stops the command.
                MobilityDisplayConduit.Instance.SetIgnoredNodes(network.IgnoredNodes);
                MobilityDisplayConduit.Instance.SetLastNetworkNodes(network.Nodes);
                
                if (network.HasSingletonNode)
                {
                    RhinoApp.WriteLine("UMI mobility: The mobility network has only a single node, so all travel distances will be zero.");
                    return Result.Failure;
                }

                {
                    {
                        var nodeCountGenerated = network.NodeCountGenerated;
                        var nodeCountProvided = network.NodeCountProvided;

                        if (nodeCountGenerated != nodeCountProvided)
                        {
                            RhinoApp.WriteLine("UMI mobility: The network graph vertex count did not equal the number of nodes the graph was created from. This is an internal UMI error and should be reported as a bug. In the meantime, try redrawing your model's streets.");
                            return Result.Failure;
                        }
                    }
                }

                Simulation.GenerateAndAttachTrips(
                    departureBuildings, 
                    sinks, 
                    network,
                    doc.ModelAbsoluteTolerance);

                MobilityPlugIn.Instance.Results = 
                    departureBuildings.
                        Select(b =>
                        {
                            // Search radius passed to both penalty calculations.
                            double maxSearchDist = 1608d;

                            //CALCULATE PENALTIES
                            var melnik = Simulation.CalculateIntersectionDensityPenalty(b, maxSearchDist, network);
                            var boulevard = Simulation.CalculateBlockLengthPenalty(b, maxSearchDist, network);

                            // Penalties are stored on the building, which is where the report
                            // command reads them back.
                            b.IntersectionDensityPenalty = melnik;
                            b.BlockLengthPenalty = boulevard;

                            var categoryWalkabilityScores = b.GetCategoryScores(profile.Walkability);
                            var categoryBikeabilityScores = b.GetCategoryScores(profile.Bikeability);

                            // The overall score minus both penalties is clamped at zero, then
                            // scaled by 100 and truncated: 0.82 - 0.03 - 0.05 = 0.74 is stored as
                            // 74.
                            var walkability = DepartureBuilding.GetOverallScore(categoryWalkabilityScores) - melnik - boulevard;
                            if (walkability < 0)
                            {
                                walkability = 0;
                            }

                            var bikeability = DepartureBuilding.GetOverallScore(categoryBikeabilityScores) - melnik - boulevard;
                            if (bikeability < 0)
                            {
                                bikeability = 0;
                            }

                            BuildingResult result = new BuildingResult()
                            {
                                Building = b,
                                Walkability = (int)(walkability * 100),
                                Bikeability = (int)(bikeability * 100),
                                WalkabilityCategoryScores = categoryWalkabilityScores,
                                BikeabilityCategoryScores = categoryBikeabilityScores
                            };

                            return result;
                        }).
                        ToDictionary(b => b.Building.Id, b => b);

                RhinoApp.WriteLine("UMI mobility: Calculation finished in {0} seconds.", Math.Round(sw.Elapsed.TotalSeconds));

                // After the document is marked modified, results are persisted, destinations
                // saved, quick results updated and buildings recolored.
                doc.Modified = true;

                MobilityPlugIn.Instance.SaveResults();
                MobilityPlugIn.Instance.summaryProvider.SaveDestinations(context, sinks);
                MobilityPlugIn.Instance.UpdateQuickResults();
                MobilityPlugIn.Instance.Recolor();

                return Result.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("UMI mobility error: " + ex.Message);

                return Result.Failure;
            }
        }

        private ICollection<IUmiBuilding> GetSelectedBuildingsInteractive(RhinoDoc doc, UmiContext context)
        {
            //in interactive mode, let the user pick buildings by clicking
            //or just run it on all buildings if they didn't select anything
            var result = RhinoGet.GetMultipleObjects(
                "Select buildings to be simulated, or nothing to simulate all UMI buildings",
                true, //allow building selection using multiple points
                ObjectType.Brep, //filter on breps only
                out var objs);

            if (result != Result.Success && result != Result.Nothing)
            {
                //user canceled
                return new List<IUmiBuilding>();
            }

            // A null objs means nothing was picked, so every visible building is used; otherwise
            // the buildings selected in the document are used.
            return objs == null //user didn't specify any objects in viewport
                ? context.Buildings.Visible.ToList()
                : context.Buildings.Selected(doc).ToList();
        }

        private ICollection<IUmiBuilding> GetSelectedBuildingsScripted(RhinoDoc doc, UmiContext context)
        {
            // Scripted runs read the existing selection without prompting; only Brep and extrusion
            // objects decide whether a selection exists.
            var selectedObjects = doc.Objects.GetSelectedObjects(false, false).
                Where(o => o is BrepObject || o is ExtrusionObject).
                ToArray();

            return !selectedObjects.Any()
                ? context.Buildings.Visible.ToList()
                : context.Buildings.Selected(doc).ToList();
        }
    }
}

using System.Diagnostics;
using Rhino;
using Rhino.Geometry;
using UrbanDaylightLib;
using UrbanDaylightLib.Extensions;
using Umi.Daylight.RadiusFiltering;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Buildings;

namespace Umi.Daylight;

/// <summary>
/// Provides methods for running the UMI daylight simulation on buildings in a Rhino document.
/// </summary>
public class
    StreamingSimulator()
{
    /// <summary>
    /// Runs the UMI daylight simulation with sensor culling.
    /// </summary>
    /// <param name="doc">The Rhino document containing the buildings.</param>
    /// <param name="context">The UMI context containing the document and buildings.</param>
    /// <param name="radiusFilter">The filter that decides which scene geometry is close enough to be considered.</param>
    /// <param name="projectDirectory">The directory of the UMI project for finding shading mask files.</param>
    /// <param name="degreeOfParallelism">How many buildings to simulate in parallel.</param>
    /// <param name="ct">The cancellation token.</param>
    /// <returns>The simulation result.</returns>
    public SimulationResult SimulateAll(RhinoDoc doc, UmiContext context, RadiusFilter radiusFilter,
        string projectDirectory, int degreeOfParallelism, CancellationToken ct)
    {
        // Measures the whole run, including scene writing, for the completion message written
        // after all buildings finish.
        var totalStopwatch = Stopwatch.StartNew();
        var globalSettings = UmiTranslation.CreateSolverSettings(projectDirectory);
        // Selection is limited to visible buildings, so a hidden building is never simulated even
        // when it is selected.
        var selectedBuildings = doc.GetSelectedBuildings(context.Buildings.Visible).ToList();

        // If no buildings are selected, default to simulating for all visible buildings.
        if (!selectedBuildings.Any()) { selectedBuildings = context.Buildings.Visible.ToList(); }

        // Safety for empty site.
        if (!selectedBuildings.Any())
        {
            // Returns settings without building results, and writes no project files for an empty
            // site.
            return new SimulationResult { SolverSettings = globalSettings };
        }
        
        // Determine which buildings and other scene geometries will be considered for the current simulation.
        var isWithinSimulationRange =
            radiusFilter.CreateClosenessPredicate(selectedBuildings.Select(b => b.Geometry));
        // Other buildings are recorded as blockage only when the radius filter marks them as close
        // to the selected buildings. Buildings outside that range cast no shadows in the scene.
        var otherBuildingsInRange =
            context.Buildings.Visible.Except(selectedBuildings).Where(b => isWithinSimulationRange(b.Geometry));

        // Process context thermal boundaries.
        var contextThermalBoundaries = doc.UmiSite().ThermalBoundaries().Where(o => isWithinSimulationRange(o.Geometry))
            .Select(o => o.Geometry.AsSolidBrep() ?? throw new InvalidOperationException(
                $"UMI daylight: Object {o.Id} has invalid thermal boundary geometry."));

        // Blocking geometry consists of the other buildings in range and the context thermal boundaries.
        var allBlockage = otherBuildingsInRange.Select(b => b.Geometry.AsSolidBrep() ??
                                                            throw new InvalidOperationException(
                                                                $"UMI daylight: Object {b.Id} has invalid building geometry."))
            .Concat(contextThermalBoundaries).ToList();

        // Process shading.
        var shading = doc.UmiSite().Shading()
            .Where(o => isWithinSimulationRange(o.Geometry)).Select(o => o.Geometry.AsSolidBrep() ??
                                                                         throw new InvalidOperationException(
                                                                             $"UMI daylight: Object {o.Id} has invalid shading geometry."));

        // Refresh all radiance project files, including scene geometry and configurations.
        WriteProjectFiles(globalSettings, selectedBuildings.Select(b => b.Geometry.AsSolidBrep() ??
                                                                        throw new InvalidOperationException(
                                                                            $"UMI daylight: Object {b.Id} has invalid building geometry.")),
            allBlockage.Concat(shading));

        // Cullers are built from the selected buildings only. Sensors therefore fall away only
        // inside another selected building, while buildings that serve only as blockage are passed
        // separately.
        List<UmiBuildingSensorCuller> buildingSensorCullers = selectedBuildings
            .Select(b => new UmiBuildingSensorCuller(b)).ToList();

        // This is an inner join on the building id as a string. A selected building with no
        // daylighting settings entry is dropped silently. Indices are assigned after the join, so
        // they stay contiguous from zero across the buildings actually simulated.
        var buildingsAndIndices = selectedBuildings.Join(
                context.GetSettingsSnapshot<DaylightingBuildingSettings>().All,
                b => b.Id.ToString(),
                s => s.Id,
                (b, s) => new { Building = b, Settings = s.ToUrbanDaylightSettings() }
            )
            .Select((x, i) => new { x.Building, x.Settings, Index = i });

        // PLINQ with no AsOrdered does not guarantee that results keep the input order, so
        // consumers should use each result's index rather than its list position. On cancellation,
        // enumeration throws OperationCanceledException instead of returning partial results.
        List<BuildingResults> results = [..
            buildingsAndIndices.AsParallel().WithCancellation(ct).WithDegreeOfParallelism(degreeOfParallelism)
                .Select(x => SimulateOne(x.Building, x.Index, x.Settings, buildingSensorCullers,
                    allBlockage, globalSettings, doc.ModelAbsoluteTolerance, ct))
        ];
        RhinoApp.WriteLine($"UMI daylight: Completed simulation in {totalStopwatch.Elapsed}.");

        // SolverSettings is returned alongside the results because the per-building output paths
        // are derived from it.
        return new SimulationResult { BuildingResults = results, SolverSettings = globalSettings };
    }

    /// <summary>
    /// Creates a scene mesh for daylighting by aggregating geometry for the visible buildings and
    /// the other thermal boundaries.
    /// </summary>
    /// <param name="buildings">The buildings to include in the scene.</param>
    /// <param name="otherSceneObjects">Other thermal boundaries and shading surfaces to add to the mesh.</param>
    /// <returns>The aggregated scene mesh.</returns>
    private Mesh CreateSceneMesh(IEnumerable<Brep> buildings,
        IEnumerable<Brep> otherSceneObjects)
    {
        // Buildings and other objects are meshed differently. Buildings use CreateSimpleMesh,
        // while other objects use meshing parameters with edge limits of zero, which leave edge
        // lengths unconstrained.
        var sceneMesh = new Mesh();

        foreach (var geometry in buildings)
        {
            using var buildingMesh = geometry.CreateSimpleMesh();
            sceneMesh.Append(buildingMesh);
        }

        using var meshingParameters = new MeshingParameters
        {
            MaximumEdgeLength = 0,
            MinimumEdgeLength = 0,
            SimplePlanes = true
        };

        foreach (var geometry in otherSceneObjects)
        {
            var meshes = Mesh.CreateFromBrep(geometry, meshingParameters);
            foreach (var mesh in meshes)
            {
                sceneMesh.Append(mesh);
                // Append copies the faces into sceneMesh, so each temporary mesh is disposed right
                // after it is added.
                mesh.Dispose();
            }
        }

        // Ownership passes to the caller, who must dispose the returned mesh.
        return sceneMesh;
    }

    /// <summary>
    /// Simulates daylighting for a single building and returns the results.
    /// </summary>
    /// <param name="umiBuilding">The building to simulate.</param>
    /// <param name="index">The index of the building.</param>
    /// <param name="buildingSettings">Scene context settings for the building.</param>
    /// <param name="buildingSensorCullers">Sensor culling geometries for other buildings.</param>
    /// <param name="blockage">Blocking geometry from the surrounding scene.</param>
    /// <param name="solverSettings">Solver settings for Daysim.</param>
    /// <param name="tolerance">The model tolerance (should be the model absolute tolerance).</param>
    /// <param name="ct">The cancellation token.</param>
    /// <returns>The daylighting result.</returns>
    private BuildingResults SimulateOne(IUmiBuilding umiBuilding, int index,
        BuildingSettings buildingSettings,
        IEnumerable<ISensorCuller> buildingSensorCullers,
        IEnumerable<Brep> blockage,
        SolverSettings solverSettings, double tolerance, CancellationToken ct)
    {
        var buildingName = string.IsNullOrEmpty(umiBuilding.Name) ? umiBuilding.Id.ToString() : umiBuilding.Name;
        // This only logs the problem and does not return. A null brep still reaches the Building
        // constructor through the null-forgiving operator below.
        if (umiBuilding.Geometry.AsSolidBrep() is null)
        {
            RhinoApp.WriteLine($"UMI daylight: Building {buildingName} does not have solid brep geometry and will not be simulated.");
        }
        
        RhinoApp.WriteLine($"UMI daylight: Simulating building '{buildingName}'...");
        
        using Building building = new Building(umiBuilding.Geometry.AsSolidBrep()!, buildingSettings, umiBuilding.Id, tolerance, ct)
        {
            Index = index,
            THE_ID = umiBuilding.Id.ToString(),
            solvSet = solverSettings
        };
        
        // Create a directory for the project files for the building with respect to selected settings.
        building.PrepareDirectory(solverSettings.ProjectPath);
        
        // Cull sensors that intersect with other buildings.
        building.cullListEnvSensors(buildingSensorCullers, blockage, ct);

        // Write sensor/simulation-related project files.
        var buildingProjectDirectory = $@"{solverSettings.ProjectPath}\{building.THE_ID}";
        building.writeEnvPTS(buildingProjectDirectory);
        File.WriteAllText(buildingProjectDirectory + $@"\BldgSet_{building.THE_ID}.xml", building.Settings.XMLify());

        // Copy scene geometry and weather files to the building project directory.
        var sceneFile = $@"{buildingProjectDirectory}\scene.rad";
        // Each building receives its own copy of the shared scene and weather files, with
        // overwrite enabled, so parallel runs never share or lock one file.
        File.Copy(solverSettings.ScenePath, sceneFile, overwrite: true);
        var weatherFileNameWithoutExtension =
            Path.GetFileNameWithoutExtension(solverSettings.EPWPATH);
        // The .wea copy is named after the EPW file's base name, not after WeaPath. For example,
        // weather\city.epw becomes <project>\<id>\city.wea.
        var weatherFile =
            $@"{buildingProjectDirectory}\{weatherFileNameWithoutExtension}.wea";
        File.Copy(solverSettings.WeaPath, weatherFile, overwrite: true);

        // Write additional header and points files before running Daysim.
        building.WriteHeaFile(solverSettings);
        building.write_vi_pts_for_validation();
        // Cancellation is polled through the delegate as well as passed as the token, so Daysim
        // can stop between steps.
        SolverShared.RunDaysim(solverSettings, building,
            () => ct.IsCancellationRequested,
            () => { }, ct, true);
        
        // From here on, the steps read the .ILL output written by Daysim and each builds on the
        // one before it. They must stay after RunDaysim and keep this order.
        building.LoadFloorIllumDicts(solverSettings.ImpulseDir);
        // Loading the data provided in the .ILL files produced by Daysim
        building.loadEnvILLfromILL(solverSettings.START, solverSettings.STOP, true);
        building.CalcAccuEnvRad();
        building.setOCCschedule();
        building.translateEnv2AFRadFaceLookup(solverSettings.START, solverSettings.STOP);
        building.buildVIsensors2(solverSettings.START, solverSettings.STOP);
        building.SolveImpulse(() => ct.IsCancellationRequested, () => { });
        building.colorAllFlrMeshes();

        RhinoApp.WriteLine($"UMI daylight: Simulation of building '{buildingName}' complete.");
        return new BuildingResults(building);
    }

    /// <summary>
    /// Writes project files to the project directory, including the scene mesh, and colour gradient image.
    /// </summary>
    /// <param name="settings">Solver settings for Daysim.</param>
    /// <param name="buildingGeometries">Buildings that comprise the scene.</param>
    /// <param name="otherSceneGeometries">Additional scene geometry, such as shading and other thermal boundaries.</param>
    private void WriteProjectFiles(SolverSettings settings, IEnumerable<Brep> buildingGeometries,
        IEnumerable<Brep> otherSceneGeometries)
    {
        // CreateDirectory is already a no-op for an existing path. The check only skips that call.
        if (!Directory.Exists(settings.ProjectPath))
        {
            Directory.CreateDirectory(settings.ProjectPath);
        }

        // Create a colour gradient palette for colour mapping of rendering.
        UD_Color.WriteGradiantImg(settings.GradientPath, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED);

        // Write settings to an xml file.
        File.WriteAllText(settings.SettingsPath, settings.XMLify());

        RhinoApp.WriteLine("UMI daylight: Creating scene mesh...");
        var stopwatch = Stopwatch.StartNew();
        using (var sceneMesh = CreateSceneMesh(buildingGeometries, otherSceneGeometries))
        {
            // Create the scene .rad file, which contains sky illuminance information and the geometry,
            // for the overall simulation as well as the individual files used for each building.
            // In lieu of actual material properties, use a 20% generic reflective material.
            RadianceFileProcessing.MeshProc(sceneMesh, settings.ScenePath, "GenericFloor_20PercentReflectance");
        }
        
        // Times only scene meshing and the .rad write, not the gradient image or settings XML.
        var elapsedSeconds = stopwatch.Elapsed.TotalSeconds;
        RhinoApp.WriteLine(
            $"UMI daylight: Generated and wrote scene to {settings.ScenePath} in {elapsedSeconds:F2} seconds.");

        // Create the .WEA file from the weather file, which contains metadata about the location.
        RadianceFileProcessing.SetWeather(settings.EPWPATH, settings.ProjectPath, settings.DaysimBinDir);
    }

    /// <summary>
    /// This nested class shadows the public UmiBuildingSensorCuller inside StreamingSimulator, so
    /// SimulateAll uses this version. A building without a solid brep never culls and never reports
    /// an intersecting box.
    /// </summary>
    private class UmiBuildingSensorCuller : ISensorCuller
    {
        private readonly BoundingBox? box;
        private readonly Brep? brep;
        private readonly IUmiBuilding building;

        public UmiBuildingSensorCuller(IUmiBuilding building)
        {
            this.building = building;
            brep = building.Geometry.AsSolidBrep();
            box = brep?.GetBoundingBox(true);
        }

        public Guid SourceId => building.Id;

        /// <summary>
        /// A null box means no solid geometry, which is treated as never intersecting.
        /// </summary>
        public bool HasIntersectingBoundingBox(BoundingBox box) =>
            this.box.HasValue && BoundingBox.Intersection(box, this.box.Value).IsValid;

        /// <summary>
        /// The tolerance is a fixed 0.001 rather than the model tolerance. The strict flag is
        /// false, so a point on the surface counts as inside.
        /// </summary>
        public bool ShouldCull(Point3d point) => brep?.IsPointInside(point, 0.001, false) ?? false;
    }
}

/*
 * Builds a SolverShared for one daylight run from the Rhino document and the UMI context. The
 * buildings to simulate are the selected visible buildings, or every visible building when none
 * are selected; they are converted in parallel into library buildings with their daylighting
 * settings. A closeness predicate from the radius filter keeps only nearby context: other visible
 * UMI buildings and site thermal boundaries as obstructions, and site shading objects as shading.
 * The building conversion is a lazy query and runs when buildings.ToList() builds the solver's
 * arguments.
 */
using System.Collections.Concurrent;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;
using UrbanDaylightLib;

namespace Umi.Daylight;

public class SolverFactory
{
    private readonly RadiusFiltering.RadiusFilter radiusFilter;

    public SolverFactory(RadiusFiltering.RadiusFilter radiusFilter)
    {
        this.radiusFilter = radiusFilter;
    }

    public SolverShared CreateSolver(Rhino.RhinoDoc doc, UmiContext context, string projectDirectory, CancellationToken ct)
    {
        // Keyed by settings Id as text. ToDictionary throws on a duplicate Id, and the lookup
        // below throws KeyNotFoundException for a building with no settings entry.
        Dictionary<string, DaylightingBuildingSettings> allSettings = context.GetSettingsSnapshot<DaylightingBuildingSettings>().All.ToDictionary(s => s.Id);

        var buildingsToSimulate = doc
            .GetSelectedBuildings(context.Buildings.Visible)
            .ToDictionary(b => b.Id);
        
        // With nothing selected, every visible building is simulated.
        if (!buildingsToSimulate.Any())
            buildingsToSimulate = context.Buildings.Visible.ToDictionary(b => b.Id);
        
        // Lazy: the parallel conversion and its progress messages run when buildings.ToList() is
        // called for the solver.
        var buildings = CreateUDBuildings(
            buildingsToSimulate.Values,
            (Guid id) => allSettings[id.ToString()].ToUrbanDaylightSettings(),
            doc.ModelAbsoluteTolerance,
            ct);

        // Adjacent UMI buildings and site components (surrounding buildings and site context)
        Func<Rhino.Geometry.GeometryBase, bool> isNearby
            = this.radiusFilter.CreateClosenessPredicate(buildingsToSimulate.Values.Select(b => b.Geometry));

        // Simulated buildings are removed here, so they are not also counted as their own
        // obstructions.
        var adjacentUmiBuildings = context.Buildings.Visible
            .Except(buildingsToSimulate.Values)
            .Where(b => isNearby(b.Geometry));

        var siteThermalBoundaries = doc.UmiSite().ThermalBoundaries(true)
            .Where(o => isNearby(o.Geometry))
            .Select(o => o.Geometry.AsSolidBrep() ?? throw new InvalidOperationException($"UMI daylight: Object {o.Id} has invalid thermal boundary geometry."));
        
        var adjacentBreps = adjacentUmiBuildings
            .Select(b =>
            {
                // A building without a brep form adds a null entry to the list rather than being
                // skipped.
                if (!b.Geometry.HasBrepForm) return null;
                return Rhino.Geometry.Brep.TryConvertBrep(b.Geometry);
            })
            .Concat(siteThermalBoundaries)
            .ToList();

        var siteShading = doc.UmiSite().Shading(true).Where(o => isNearby(o.Geometry))
            .Select(o => o.Geometry.AsSolidBrep() ?? throw new InvalidOperationException($"UMI daylight: Object {o.Id} has invalid shading geometry."))
            .ToList();

        UrbanDaylightLib.SolverSettings settings = UmiTranslation.CreateSolverSettings(projectDirectory);
        var solver = new SolverShared(buildings.ToList(), adjacentBreps, siteShading, settings);
        solver.set_THE_ID();
        return solver;
    }

    private IEnumerable<UrbanDaylightLib.Building> CreateUDBuildings(IReadOnlyCollection<IUmiBuilding> buildings, Func<Guid, UrbanDaylightLib.BuildingSettings> getSettings, double tolerance, CancellationToken ct)
    {
        // Shared by the parallel workers, and Interlocked keeps the total right. The "of" total is
        // the input count, so with 5 buildings, of which 1 lacks a solid brep, the last message
        // reads 4 of 5.
        int count = 0;

        return buildings
            .Select((b) => new
            {
                Brep = RhinoExtensions.AsSolidBrep(b.Geometry),
                Id = b.Id,
                Identifier = string.IsNullOrEmpty(b.Name) ? b.Id.ToString() : b.Name,
                Settings = getSettings(b.Id),
            })
            .Where(x =>
            {
                // getSettings has already run for buildings dropped here, so a missing settings
                // entry fails even for them.
                bool result = x.Brep is not null;
                if (!result)
                    Rhino.RhinoApp.WriteLine($"UMI daylight: Building {x.Identifier} does not have solid brep geometry and will not be simulated.");
                return result;
            })
            .AsParallel()
            .WithCancellation(ct)
            .Select(x =>
            {
                var b = new UrbanDaylightLib.Building(x.Brep, x.Settings, x.Id, tolerance, ct);

                Interlocked.Increment(ref count);
                Rhino.RhinoApp.WriteLine($"UMI daylight: Created building {count} of {buildings.Count} ({x.Identifier})");
                return b;
            });
    }
}

using Basilisk.Core;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.ObjectSettings;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoMaster.RhinoCommands;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Umi.RhinoMaster.Tests;

// The Rhino stand-in is the host. A project is opened as ContextResolver opens one; RhinoFacade (and so BuildingResolver,
// ProjectStarter, ProjectOpener and the savers, which read Rhino through it) names WPF types in its signatures and does not
// load under Mono, so Resolver below resolves buildings as BuildingResolver does, straight from the document.
public abstract class Host : IDisposable
{
    protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "umi-rm-" + Guid.NewGuid().ToString("N"))).FullName;
    protected RhinoDoc Doc;

    static Host()
    {
        // What Rhino does on loading the plug-in: each command registers itself when created.
        _ = new Command[]
        {
            new UmiMultiname(), new UmiSetBuildingSetting(), new UmiSelectAllBuildings(), new UmiSelectBuildingsWithInvalidGeometry(),
            new UmiPurgeDanglingTemplateAssignments(), new UmiReserveCores(), new UmiSetGroundTemperature(), new UmiSetCheckpointedBuildingGroupSize(),
            new UmiExportTemplateLibrary(), new UmiImportTemplateLibrary(), new UmiImportWeatherFile(), new UmiExportTemplateLibraryCsvs(),
            new UmiImportTemplateLibraryCsvs(),
        };
    }

    protected Host()
    {
        RhinoApp.RunScript("_New", false);
        Doc = RhinoDoc.ActiveDoc;
    }

    public virtual void Dispose()
    {
        UmiContext.Current = null;
        Directory.Delete(Dir, true);
    }

    class Resolver : IBuildingResolver
    {
        public IEnumerable<IUmiBuilding> ResolveBuildings(IEnumerable<Guid> ids, IMutableObjectSettingsCache<CommonBuildingSettings> cache, Library library, bool createSettingsIfMissing = true)
        {
            foreach (var id in ids)
            {
                var s = createSettingsIfMissing ? cache.GetOrCreate(id) : cache.TryGet(id);
                var o = RhinoDoc.ActiveDoc.Objects.FindId(id);
                if (o == null) continue;
                var t = library?.BuildingTemplates.FirstOrDefault(b => b.Name == s?.TemplateName);
                yield return s == null ? new UmiBuilding(o)
                    : t != null ? new UmiBuilding(o, s.EnergySimulatorName, t, s.FloorToFloorHeight.Value, s.WindowToWallRatioE.Value, s.WindowToWallRatioN.Value, s.WindowToWallRatioRoof.Value, s.WindowToWallRatioS.Value, s.WindowToWallRatioW.Value)
                    : new UmiBuilding(o, s.EnergySimulatorName, s.TemplateName, s.FloorToFloorHeight.Value, s.WindowToWallRatioE.Value, s.WindowToWallRatioN.Value, s.WindowToWallRatioRoof.Value, s.WindowToWallRatioS.Value, s.WindowToWallRatioW.Value);
            }
        }
    }

    protected UmiContext Open(Library library = null, string libraryPath = null) =>
        UmiContext.Current = TestProject.Open(Dir, resolver: new Resolver(), library: library, libraryPath: libraryPath, events: UmiEventSource.Instance);

    /// <summary>A box on the buildings layer, made a building of the open project with the template.</summary>
    protected Guid Building(string template, double height = 6, double x = 0, GeometryBase geometry = null)
    {
        new UmiLayersManager().CreateUmiLayers(Doc);
        var id = Doc.Objects.Add(geometry ?? Brep.CreateFromBox(new BoundingBox(new Point3d(x, 0, 0), new Point3d(x + 10, 10, height))),
            new ObjectAttributes { LayerIndex = Doc.Layers.FindByFullPath("umi::Buildings", -1) });
        UmiContext.Current.ApplySettingsUpdates(new[] { id }, s => s.TemplateName = template);
        return id;
    }

    protected static Library Templates() => new()
    {
        BuildingTemplates = { new BuildingTemplate { Name = "Office", DefaultWindowToWallRatio = 0.3 }, new BuildingTemplate { Name = "Shed" } }
    };

    protected string Write(string name, string text)
    {
        var path = Path.Combine(Dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    protected static Result Run(string script) => TestProject.Run(script);
}

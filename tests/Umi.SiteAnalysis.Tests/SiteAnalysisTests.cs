/*
 * Tests site statistics through the site-analysis command's WPF-free classes, reaching the
 * command's private static steps by reflection. Each test starts from a new active Rhino document
 * with an umi layer holding a Buildings layer and a Context > Site boundary layer. It adds boxes
 * and boundary geometry to those layers, then builds SiteStatistics from ground area, floor areas,
 * heights and per-template statistics, as Calculate does. Tests run one at a time because they all
 * work on RhinoDoc.ActiveDoc, which each constructor replaces.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;
using Umi.SiteAnalysis.RhinoCommands;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Umi.SiteAnalysis.Tests;

// SiteAnalysisPlugIn (a UmiModule, whose tab is a UserControl) and UmiCalculateSiteStats.Run name WPF types, which
// Mono can't load, so the command is followed here through its WPF-free classes and its own private steps.
public class SiteAnalysisTests
{
    readonly RhinoDoc doc;
    readonly Layer buildings, boundary;
    readonly TemplateFalsecolorService colors = new();

    public SiteAnalysisTests()
    {
        // _New replaces the active document, so objects added by an earlier test are not in this
        // one.
        RhinoApp.RunScript("_New", false);
        doc = RhinoDoc.ActiveDoc;
        var umi = doc.CreateLayer("umi", null, Color.Black);
        buildings = doc.CreateLayer("Buildings", umi, Color.Black);
        // The layers nest as umi > Context > Site boundary, and Boundary adds its geometry to the
        // innermost one.
        boundary = doc.CreateLayer("Site boundary", doc.CreateLayer("Context", umi, Color.Black), Color.Black);
    }

    // As BuildingResolver resolves a building on the buildings layer with a 3 m requested floor-to-floor distance.
    IUmiBuilding Building(string template, double height, double x, GeometryBase geometry = null)
    {
        // Without geometry, a 10 by 10 box is added from x to x + 10, standing on the ground, so
        // each building has a 100 m² footprint and buildings placed 20 apart don't touch.
        var id = doc.Objects.Add(geometry ?? Brep.CreateFromBox(new BoundingBox(new Point3d(x, 0, 0), new Point3d(x + 10, 10, height))), new ObjectAttributes { LayerIndex = buildings.Index });
        return new UmiBuilding(doc.Objects.FindId(id), "Shoeboxer", template, 3, 0.4, 0.4, 0, 0.4, 0.4);
    }

    void Boundary(GeometryBase geometry) => doc.Objects.Add(geometry, new ObjectAttributes { LayerIndex = boundary.Index });

    static PolylineCurve Rectangle(double dx, double dy) => new(new[] { new Point3d(0, 0, 0), new Point3d(dx, 0, 0), new Point3d(dx, dy, 0), new Point3d(0, dy, 0), new Point3d(0, 0, 0) });

    // The command's own private steps, called as its Run calls them.
    static T Step<T>(string name, params object[] args)
    {
        // The private static step is found by name and invoked, and its own exception is rethrown
        // in place of the reflection wrapper so that Assert.Throws<Exception> matches the exact
        // exception type.
        try { return (T)typeof(UmiCalculateSiteStats).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    /// <summary>
    /// The boundary objects and a tolerance of 2.1 times the model's absolute tolerance go to the
    /// ground-area step, which throws when the boundary is missing or unusable.
    /// </summary>
    double GroundArea() => Step<double>("CalculateGroundArea", doc.UmiSite().SiteBoundary(true), doc.ModelAbsoluteTolerance * 2.1);

    SiteStatistics Calculate(params IUmiBuilding[] visible)
    {
        // TryCreate returns null for buildings it can't measure, and OfType drops those nulls, so
        // skipped buildings add no floor area or height; the template step still receives every
        // visible building.
        var info = visible.Select(BuildingInformation.TryCreate).OfType<BuildingInformation>().ToArray();
        // Max throws on an empty sequence, so at least one measurable building is needed here.
        return new SiteStatistics(GroundArea(), info.Sum(i => i.GrossFloorArea), info.Max(i => i.Height),
            Step<IEnumerable<TemplateStatistics>>("CalculateTemplateStatistics", visible, colors).ToArray());
    }

    [Fact]
    public void Site_statistics_give_the_FAR_the_tallest_building_and_floor_area_per_template_coloured_by_template()
    {
        Boundary(Rectangle(40, 25));
        var tower = Building("Office", 10.5, 0);
        var unassigned = Building(null, 6, 40);

        var stats = Calculate(tower, Building("Office", 6, 20), unassigned);

        // The 40 by 25 boundary gives 1000 m²; with 3 m floors the 10.5 m tower holds 3 floors of
        // 100 m² and each 6 m box holds 2, so the total is 300 + 200 + 200 = 700 and FAR = 700 /
        // 1000 = 0.7.
        Assert.Equal((1000, 700, 0.7, 10.5), (stats.GroundArea, stats.GrossFloorArea, stats.FloorAreaRatio, stats.MaxHeight));
        // Office sums its two buildings, 300 + 200, and the building without a template is grouped
        // under <no template>.
        Assert.Equal(new[] { ("Office", (double?)500), ("<no template>", 200) }, stats.Templates.Select(t => (t.Name, t.GrossFloorArea)));
        Assert.Equal(stats.Templates[0].Color, colors.GetBuildingColor(tower));
        Assert.NotEqual(stats.Templates[0].Color, stats.Templates[1].Color);
        // A building without a template gets no colour from the service, while its template row
        // still has one, distinct from Office's.
        Assert.Null(colors.GetBuildingColor(unassigned));
    }

    [Fact]
    public void Site_tab_sorts_templates_nulls_first_and_a_template_colour_change_recolours_its_buildings()
    {
        var shed = Building("Shed", 3, 0);
        var templates = new[] { new TemplateStatistics("Shed", 100, 2, colors), new TemplateStatistics("Office", 500, 9, colors), new TemplateStatistics("Empty", null, null, colors) };
        var view = new ModuleControlViewModel { LastCalculatedStatistics = new SiteStatistics(1000, 600, 10, templates) };
        var changes = new List<string>();
        templates[0].PropertyChanged += (_, e) => changes.Add(e.PropertyName);

        // The comparer orders by gross floor area ascending with a null area first: Empty, then
        // Shed at 100, then Office at 500.
        view.SortTemplates(TemplateStatistics.GrossFloorAreaComparer);
        templates[0].Color = Color.Red;
        // Setting the same colour a second time raises no further PropertyChanged, so only one
        // change is recorded.
        templates[0].Color = Color.Red;

        Assert.Equal(new[] { "Empty", "Shed", "Office" }, view.LastCalculatedStatistics.Templates.Select(t => t.Name));
        Assert.Null(view.LastCalculatedFar);
        Assert.Equal(new[] { nameof(TemplateStatistics.Color) }, changes);
        // The row's new colour reaches the building with that template through the shared colour
        // service.
        Assert.Equal(Color.Red, colors.GetBuildingColor(shed));
    }

    [Fact]
    public void Buildings_that_are_not_solids_are_skipped_and_a_missing_or_invalid_site_boundary_is_refused()
    {
        // A planar face with zero height is not a solid, so TryCreate refuses it.
        var flat = Building("Office", 0, 0, Brep.CreatePlanarBreps(Rectangle(10, 10), 0.01)[0]);

        var none = Assert.Throws<Exception>(() => GroundArea());
        // A closed box on the boundary layer also makes the step throw, this time with a message
        // pointing to the UmiListObjects command.
        Boundary(Brep.CreateFromBox(new BoundingBox(Point3d.Origin, new Point3d(40, 25, 1))));
        var invalid = Assert.Throws<Exception>(() => GroundArea());

        Assert.Null(BuildingInformation.TryCreate(flat));
        Assert.Equal("There is no site boundary set. FAR cannot be calulated.", none.Message);
        Assert.Contains("Run the UmiListObjects command", invalid.Message);
    }
}

/*
 * Tests the embodied energy and carbon jobs against a fresh Rhino document per test. Each test
 * adds box buildings and opens a UmiContext whose falsecolourer is the Painter. It then either
 * runs Simulation.Simulate or fills Simulation.Results directly through Store, and reads the
 * results back through EBuildingColorResult and EVisualizationManager. Tests share
 * RhinoDoc.ActiveDoc, UmiContext.Current and the static Simulation.Results, so the constructor
 * resets the shared state and the assembly attribute keeps the tests from running in parallel.
 */
using System.Drawing;
using System.IO;
using Basilisk.Core;
using EmbodiedUmi.Extensions;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.Core;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Falsecoloring;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EmbodiedUmi.Tests;

// EmbodiedUmiPlugIn and the panel methods that name it don't load under Mono (the plug-in overrides a WPF-typed
// member), so the jobs are tested through Simulation, EBuildingColorResult and EVisualizationManager.
public class EmbodiedTests : IDisposable
{
    /// <summary>
    /// A GUID-named folder per test instance holds the SQLite database and the workspaces; Dispose
    /// deletes it with its contents.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "umi-lca-" + Guid.NewGuid().ToString("N"))).FullName;
    readonly Painter painter = new();
    readonly RhinoDoc doc;

    public EmbodiedTests()
    {
        // A new document so the boxes of earlier tests are not in the active document; the static
        // results are then emptied for the same reason.
        RhinoApp.RunScript("_New", false);
        doc = RhinoDoc.ActiveDoc;
        Simulation.Results = new Dictionary<string, UmiObject>();
        new EVisualizationManager().ClearResults();
    }

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// One object serves UmiContext both as falsecolourer and as modified-setter; it only records
    /// the colour function it is given.
    /// </summary>
    class Painter : IFalsecolorer, IActiveDocModifiedSetter
    {
        /// <summary>
        /// Null until a falsecolour run hands over the function, so Painted throws if nothing has
        /// been coloured.
        /// </summary>
        public Func<IUmiBuilding, Color?> Colors;
        public void FalsecolorActiveDoc(IEnumerable<IUmiBuilding> buildings, Func<IUmiBuilding, Color?> getColor) => Colors = getColor;
        public void SetActiveDocModified() { }
    }

    // One material for every layer: 1 energy and 2 carbon per m2 of each surface and per m2 of floor for the
    // structure, replaced in full every 30 years.
    static BuildingTemplate Template()
    {
        var m = new OpaqueMaterial { Name = "M", Density = 1, EmbodiedEnergy = 1, EmbodiedCarbon = 2, SubstitutionTimestep = 30, SubstitutionRatePattern = new[] { 1.0 } };
        var glass = new GlazingMaterial { Name = "G", Density = 1, EmbodiedEnergy = 1, EmbodiedCarbon = 2, SubstitutionTimestep = 30, SubstitutionRatePattern = new[] { 1.0 } };
        var c = new OpaqueConstruction { Name = "C", Layers = { new() { Material = m, Thickness = 1 } } };
        return new BuildingTemplate
        {
            Name = "T",
            Perimeter = new() { Constructions = new() { Facade = c, Ground = c, Roof = c, Slab = c, Partition = c, PartitionRatio = 0.1 } },
            Windows = new() { Construction = new() { Layers = { new() { Material = glass, Thickness = 1 } } } },
            Structure = new() { MassRatios = { new() { Material = m, NormalRatio = 1, HighLoadRatio = 2 } } }
        };
    }

    /// <summary>
    /// A 10 x 10 x 9 box starting at x; boxes placed 20 apart leave a 10 m gap, so they share no
    /// wall. The simulation test expects 300 m2 of floor from one box, that is three 100 m2 floors.
    /// </summary>
    IUmiBuilding Box(double x, string name = null) =>
        new UmiBuilding(doc.Objects.FindId(doc.Objects.Add(Brep.CreateFromBox(new BoundingBox(new Point3d(x, 0, 0), new Point3d(x + 10, 10, 9))), new ObjectAttributes { Name = name })),
            "none", Template(), 3, 0.4, 0.4, 0, 0.4, 0.4);

    /// <summary>
    /// Also sets UmiContext.Current, which the manager and the result rows read; the painter fills
    /// two slots.
    /// </summary>
    UmiContext Open(params IUmiBuilding[] buildings)
    {
        var events = new UmiEventSource();
        return UmiContext.Current = new UmiContext(new BuildingStore(buildings), null, "P", new UmiDatabaseInterface(Path.Combine(dir, "umi.sqlite3")), null, null, null, null, null, null,
            painter, new WorkspaceService(dir, events, new WorkspaceFactory(new FileSystem())), events, painter, null);
    }

    /// <summary>
    /// Stores a one-year series per value under the building's id, with each carbon series twice
    /// its energy: Store(low, 10, 100) gives BuildingCarbon 200.
    /// </summary>
    static void Store(IUmiBuilding b, double area, double energy, double facade = 0, double windows = 0) =>
        Simulation.Results[b.Id.ToString()] = UmiObject.Create(b.Name, b.Id.ToString(), new (string name, double value)[]
        {
            (Simulation.FloorArea, area), (Simulation.BuildingEnergy, energy), (Simulation.FacadeEnergy, facade), (Simulation.WindowEnergy, windows),
            (Simulation.BuildingCarbon, 2 * energy), (Simulation.FacadeCarbon, 2 * facade), (Simulation.WindowCarbon, 2 * windows)
        }.Select(x => new UmiDataSeries { Name = x.name, Data = new[] { x.value } }));

    /// <summary>
    /// A null entry means the colour function returned no colour for that building.
    /// </summary>
    int?[] Painted(params IUmiBuilding[] buildings) => buildings.Select(b => painter.Colors(b)?.ToArgb()).ToArray();

    // Run All / Run Selected: the panel simulates a context reduced to the chosen buildings.
    [Fact]
    public void Simulate_stores_the_cumulative_embodied_energy_and_carbon_of_the_chosen_buildings()
    {
        var (a, b) = (Box(0), Box(20));
        var steps = 0;

        // WithOnlyBuildings reduces the context to a, so b is neither simulated nor stored; the
        // lambda counts the progress steps.
        var result = Simulation.Simulate(Open(a, b).WithOnlyBuildings(new[] { a }), () => steps++);

        var stored = UmiContext.Current.GetObjects().Single();
        var energy = stored.Data[Simulation.BuildingEnergy].Data;
        // Year 0: facades and windows 360 m2, ground and roof 100 each, two inner slabs 200, structure on 300 m2 of
        // floor, partitions 300 x 0.1 x 3 m = 90; everything is replaced in years 30, 60 and 90.
        Assert.Equal((Result.Success, 5, a.Id.ToString(), 300d), (result, steps, stored.Id, stored.Data[Simulation.FloorArea].Data[0]));
        // Index 29 is still the year-0 total; index 30 adds a full replacement; by index 99 the
        // replacements of years 30, 60 and 90 make 4 x 1150. The 1150 is 360 + 100 + 100 + 200 +
        // 300 + 90.
        Assert.Equal(new[] { 1150d, 1150, 2300, 4600, 100 }, new[] { energy[0], energy[29], energy[30], energy[99], energy.Count });
        // Window energy 144 is 0.4 of the 360 m2 of walls, the facade the other 216; building
        // carbon is twice 1150.
        Assert.Equal((144d, 360d, 2300d), (stored.Data[Simulation.WindowEnergy].Data[0], stored.Data[Simulation.FacadeEnergy].Data[0] + 144, stored.Data[Simulation.BuildingCarbon].Data[0]));
        Assert.Equal(new[] { a.Id.ToString() }, Simulation.Results.Keys);
    }

    // Export All / Selected (CSV): each row is the building's name and its stored series, read by EBuildingColorResult.
    [Fact]
    public void Export_data_of_a_building_are_its_name_floor_area_and_stored_series()
    {
        var b = Box(0, "Hall");
        Store(b, 50, 1000, 300, 200);

        var row = new EBuildingColorResult(b);

        Assert.Equal(("Hall", 50d), (row.Name, row.FloorArea));
        // Stored carbon is twice the energy (2000, 600, 400), as Store writes it.
        Assert.Equal(new[] { 1000d, 300, 200, 2000, 600, 400 }, new[] { row.EEBuildingRes, row.EEFacadeRes, row.EEWindowRes, row.ECBuildingRes, row.ECFacadeRes, row.ECWindowRes }.Select(s => s.Data[0]));
    }

    // Falsecolor All / Selected: the buildings entered are coloured blue to red over their range, the others white.
    [Fact]
    public void Falsecolor_paints_the_entered_buildings_from_blue_to_red_and_the_others_white()
    {
        var (low, mid, high, other) = (Box(0), Box(20), Box(40), Box(60));
        Open(low, mid, high, other);
        Store(low, 10, 100); Store(mid, 10, 200); Store(high, 10, 300); Store(other, 10, 1000);
        var manager = new EVisualizationManager();

        // Only the buildings given a row here are coloured; other has stored results but no row.
        foreach (var b in new[] { low, mid, high }) new EBuildingColorResult(b);
        manager.EColorResults("E Carbon (kgCO2)", "Building", "TotalValue", 50, -1, -1);

        // The range comes from the carbon of the rows only (2 x 100 to 2 x 300); other's 2000 does
        // not widen it, and mid at 400 is the midpoint, hence yellow.
        Assert.Equal((200d, 600d), (manager.GetMinValue(), manager.GetMaxValue()));
        Assert.Equal(new int?[] { Color.Blue.ToArgb(), Color.Yellow.ToArgb(), Color.Red.ToArgb(), null }, Painted(low, mid, high, other));
    }

    [Fact]
    public void Locked_bounds_clamp_the_colours_and_normalised_values_are_per_m2_of_each_building()
    {
        var (small, large) = (Box(0), Box(20));
        Open(small, large);
        // Normalised facade and glazing values: small (60 + 40) / 10 = 10, large (1500 + 500) /
        // 100 = 20.
        Store(small, 10, 0, 60, 40); Store(large, 100, 0, 1500, 500);
        var manager = new EVisualizationManager();

        new EBuildingColorResult(small); new EBuildingColorResult(large);
        // At 12 the fifth argument fixes the minimum, while -1 leaves the maximum to the data, 20;
        // small's 10 lies below 12 and is clamped to blue.
        manager.EColorResults("E Energy (kWh)", "Facade&Glazing", "Normalized (m2)", 0, 12, -1);

        Assert.Equal((12d, 20d), (manager.GetMinValue(), manager.GetMaxValue()));
        Assert.Equal(new int?[] { Color.Blue.ToArgb(), Color.Red.ToArgb() }, Painted(small, large));
    }

    [Fact]
    public void A_year_past_the_stored_ones_reads_the_last()
    {
        // Index 1 reads 2; index 50 is past the end and reads the last value, 3.
        Assert.Equal((2d, 3d), (new[] { 1d, 2, 3 }.ItemOrLast(1), new[] { 1d, 2, 3 }.ItemOrLast(50)));
    }

    [Fact]
    public void Materials_are_replaced_by_the_cycled_pattern_and_assemblies_charge_assembly_once_and_disassembly_on_replacement()
    {
        var m = new OpaqueMaterial { Density = 2, EmbodiedEnergy = 3, TransportEnergy = 1, TransportDistance = 1000, SubstitutionTimestep = 10, SubstitutionRatePattern = new[] { 0.5, 1 } };
        var assembly = new EMaterialAssembly();
        assembly.FromSLTemplate(new OpaqueConstruction { AssemblyEnergy = 5, DisassemblyEnergy = 7, Layers = { new() { Material = m, Thickness = 0.5 } } });

        // 4 per kg with transport, 1 kg per m2; half of it, then all of it, is replaced every 10 years.
        Assert.Equal(new[] { 9d, 0, 8, 16, 8 }, new[] { 0, 5, 10, 20, 30 }.Select(y => assembly.GetEenergyAtYear(y)));
    }

    [Fact]
    public void The_structure_charges_its_whole_assembly_energy_by_mass_share_at_year_0()
    {
        OpaqueMaterial M(double density) => new() { Density = density, EmbodiedEnergy = 1, SubstitutionTimestep = 50, SubstitutionRatePattern = new[] { 1.0 } };
        var structure = new EStructureAssembly();
        structure.FromSLTemplate(new StructureInformation { AssemblyEnergy = 10, MassRatios = { new() { Material = M(2400), NormalRatio = 0.2 }, new() { Material = M(7800), NormalRatio = 0.01 } } });

        // 0.21 is the two NormalRatios times embodied energy 1, so the densities do not scale it
        // here; the 10 is the whole AssemblyEnergy. Nine decimal places absorb the floating-point
        // sum.
        Assert.Equal(0.21 + 10, structure.GetLowEenergyAtYear(0), 9);
    }
}

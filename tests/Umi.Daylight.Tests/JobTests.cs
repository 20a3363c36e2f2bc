/*
 * Exercises the daylight module against the host's Rhino document and UMI context. A selected
 * building runs through the solver factory and its results are stored, and the streaming simulator
 * runs over all buildings and under a cancelled token. Results are saved to and reloaded from the
 * project, the visualization manager and its conduits follow metric and mode, deletions are
 * tracked, and the radius filter's closeness test is checked. RadiusFilter.Instance and
 * ResultSet.Current are static and shared by every test, so the constructor resets the radius and
 * several tests set ResultSet.Current themselves.
 */
using Rhino.Commands;
using Rhino.Geometry;
using Umi.Daylight.RadiusFiltering;
using Umi.Daylight.ResultsVisualization;
using Umi.RhinoServices.UmiEvents;
using UrbanDaylightLib;
using Xunit;

namespace Umi.Daylight.Tests;

public class JobTests : Host
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so this puts the shared filter's radius back to
    /// 100 before every test.
    /// </summary>
    public JobTests() => RadiusFilter.Instance.Radius = 100;

    [Fact]
    public void Run_selected_simulates_it_through_the_solver_and_stores_its_results_in_the_project()
    {
        var a = Building(0, "A");
        // B is added but left unselected, so the single stored object below shows that only the
        // selection was simulated.
        Building(10, "B");
        Doc.Objects.Select(a);

        // SimulationRunManager's run without streaming: the factory's solver, its .udx read back and merged.
        var solver = new SolverFactory(RadiusFilter.Instance).CreateSolver(Doc, Context, ProjectDirectory, CancellationToken.None);
        // The solver's Run returns a path to its .udx file, which is read as XML and merged into
        // the current result set.
        ResultSet.UpdateCurrentWithLoadedUdx(SimulationResult.FromXml(File.ReadAllText(solver.Run(CancellationToken.None))));
        Context.StoreObjects(ResultSet.Current.ToUmiObjects(id => Doc.Objects.FindId(id)?.Name));

        // Single() fails if B's results were stored as well.
        var stored = Context.GetObjects().Single();
        Assert.Equal(("A", a.ToString()), (stored.Name, stored.Id));
        Assert.InRange(stored.Data[Constants.CdaMetricName].Data[0], 0.01, 1);
        Assert.Equal(ResultSet.Current.BuildingSdas[a], stored.Data[Constants.SdaMetricName].Data[0]);
    }

    [Fact]
    public void Streaming_mode_simulates_each_visible_building_with_the_sensors_inside_its_neighbour_culled()
    {
        // Running the command with "Yes" must set the static streaming flag that the next
        // assertion reads.
        Assert.Equal(Result.Success, Run("-UmiSetDaylightingStreamingMode Yes"));
        Assert.True(UmiSetDaylightingStreamingMode.UseStreamingMode);
        var a = Building(0);
        var b = Building(4);

        var result = new StreamingSimulator().SimulateAll(Doc, Context, RadiusFilter.Instance, ProjectDirectory, 2, CancellationToken.None);

        // Both orders are sorted so that the test does not depend on the order in which the
        // simulator returns buildings.
        Assert.Equal(new[] { a, b }.Select(id => id.ToString()).OrderBy(x => x), result.BuildingResults.Select(r => r.ID).OrderBy(x => x));
        var ra = result.BuildingResults.Single(r => r.ID == a.ToString());
        // Pairs each of A's envelope sensors with its radiation value so that they can be filtered
        // by position.
        var radiation = ra.Envelope.Sensors.Zip(ra.EnvelopeSensorRadiation, (p, v) => (p, v)).ToList();
        // A's sensors past x = 4 must read zero radiation, while those on its far side, below x =
        // 0, must read some.
        Assert.All(radiation.Where(x => x.p.X > 4), x => Assert.Equal(0, x.v));
        Assert.All(radiation.Where(x => x.p.X < 0), x => Assert.True(x.v > 0));
    }

    [Fact]
    public void Cancel_reports_no_running_simulation_and_a_cancelled_run_stops()
    {
        // With no simulation running, the cancel command returns Result.Cancel rather than
        // Success.
        Assert.Equal(Result.Cancel, Run("-UmiCancelDaylightSimulation"));
        Building(0);
        using var cts = new CancellationTokenSource();
        // The token is cancelled before the call, so SimulateAll must stop at once; ThrowsAny also
        // accepts subclasses such as TaskCanceledException.
        cts.Cancel();

        Assert.ThrowsAny<OperationCanceledException>(() =>
            new StreamingSimulator().SimulateAll(Doc, Context, RadiusFilter.Instance, ProjectDirectory, 1, cts.Token));
    }

    [Fact]
    public void Results_are_saved_into_the_project_and_read_back_without_removed_buildings()
    {
        var a = Building(0);
        // The second entry has a fresh Guid that matches no building, so pruning against
        // Context.Buildings.All has to drop it.
        ResultSet.Current = new ResultSet(new[]
        {
            new BuildingResults { ID = a.ToString(), SpatialDaylightAutonomy = 0.5 }, new BuildingResults { ID = Guid.NewGuid().ToString(), SpatialDaylightAutonomy = 0.9 }
        });

        ResultSet.Current.SaveToCurrentContext();
        var loaded = ResultSet.FromUmiContext(Context).PrunedAgainst(Context.Buildings.All);

        // The save writes ud-results.xml under sdl-common in the project directory.
        Assert.True(File.Exists(Path.Combine(Dir, "sdl-common", "ud-results.xml")));
        Assert.Equal(new[] { (a, 0.5) }, loaded.BuildingSdas.Select(kv => (kv.Key, kv.Value)));
    }

    [Fact]
    public void Tab_metric_and_mode_choose_the_falsecolors_conduits_and_shown_value()
    {
        var a = Building(0);
        ResultSet.Current = new ResultSet(new[] { new BuildingResults { ID = a.ToString(), AverageContinuousDaylightAutonomy = 0, SpatialDaylightAutonomy = 1 } });
        // m is still null when the conduits are built: they capture lambdas that read
        // m.CurrentMetric later, so m must be assigned before any conduit evaluates them.
        ResultsVisualizationManager m = null;
        Func<HashSet<string>> ids = () => [a.ToString()];
        var floors = new FloorConduit(() => m.CurrentMetric, () => ResultSet.Current, ids);
        var sensors = new SensorConduit(() => m.CurrentMetric, () => ResultSet.Current, ids);
        var elision = new BuildingRenderElisionConduit(UmiEventSource.Instance);
        m = new ResultsVisualizationManager(elision, floors, sensors, () => ResultSet.Current);
        VisualizationConfigurationChangedEventArgs change = null;
        m.ConfigurationChanged += (s, e) => change = e;
        // The selection manager listens only while the building is selected and is switched off
        // right after.
        var selection = new SelectionManager(() => ResultSet.Current) { IsListeningToRhinoEvents = true };

        m.AreDisplayConduitsEnabled = true;
        m.CurrentMode = ResultsVisualizationMode.Floors;
        m.CurrentMetric = Metric.sDA;
        Doc.Objects.Select(a);
        selection.IsListeningToRhinoEvents = false;

        // Floors mode enables the elision and floor conduits and leaves the sensor conduit off.
        Assert.Equal((true, true, false), (elision.Enabled, floors.Enabled, sensors.Enabled));
        Assert.Equal((Metric.sDA, ResultsVisualizationMode.Floors), (change.Metric, change.Mode));
        // With an sDA of 1 the building is painted UDRED.
        Assert.Equal(UD_Color.UDRED, Painted[a]);
        // The selection shows the selected building's own values: sDA 1 and cDA 0.
        Assert.Equal((1, 0), (selection.SelectedSda, selection.SelectedCda));
    }

    [Fact]
    public void Deleted_buildings_are_tracked_until_simulated_again()
    {
        // The tracker exists before the delete, so it can record the deletion.
        var tracker = new DeletionTracker();
        var a = Building(0);

        Doc.Objects.Delete(a, true);
        var deleted = tracker.DeletedObjectIds.ToList();
        // Undelete must clear the id from the tracked set.
        tracker.Undelete(new[] { a });

        Assert.Equal(new[] { a }, deleted);
        Assert.Empty(tracker.DeletedObjectIds);
    }

    [Fact]
    public void Radius_filter_keeps_geometry_whose_box_comes_within_the_radius()
    {
        // A box spans 4 units in x from its start, 4 in y and 3 in z, so any two of these boxes
        // overlap in y and z and differ only in x.
        static Brep Box(double x) => Brep.CreateFromBox(new BoundingBox(new Point3d(x, 0, 0), new Point3d(x + 4, 4, 3)));
        var near = new RadiusFilter { Radius = 10 }.CreateClosenessPredicate(new[] { Box(0) });

        // Box(0) ends at x = 4. Box(13) is 9 away, within the radius of 10; Box(15) is 11 away,
        // outside it.
        Assert.Equal((true, false), (near(Box(13)), near(Box(15))));
    }
}

/*
 * Keeps the ids of the open project's buildings in step with UMI's project and building events
 * and, while enabled, culls those objects from the drawn view.
 */
using Rhino.Display;
using Umi.RhinoServices.UmiEvents;

namespace Umi.Daylight.ResultsVisualization;

/// <summary>
/// Hides the project's buildings while enabled, so the floor or sensor results inside them show.
/// </summary>
public class BuildingRenderElisionConduit : DisplayConduit
{
    private readonly HashSet<Guid> buildingIds = new HashSet<Guid>();

    public BuildingRenderElisionConduit(UmiEventSource events)
    {
        events.ProjectOpened += (s, context) => buildingIds.UnionWith(context.Buildings.All.Select(b => b.Id));
        events.BuildingsAdded += (s, e) => buildingIds.UnionWith(e.NewBuildings.Select(b => b.Id));
        events.BuildingsRemoved += (s, e) => buildingIds.ExceptWith(e.RemovedBuildingIds);
        // Closing forgets every id, so the next project starts with only its own.
        events.ProjectClosed += (s, e) => buildingIds.Clear();
    }

    protected override void ObjectCulling(CullObjectEventArgs e)
    {
        // Other objects are left with whatever culling state they already had.
        if (buildingIds.Contains(e.RhinoObject.Id))
            e.CullObject = true;
    }
}

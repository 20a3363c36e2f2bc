using System.Diagnostics;
using ArchsimLib;
using ArchsimLib.Objects;
using Rhino.Geometry;
using System.Linq;
using Rhino;

namespace ShoeboxerLib;

public class SB_MakeNetwork
{
    public static void SB_FindConnections(List<Building> AllBldgs, List<Brep> BLK, CancellationToken ct = default)
    {
        try
        {
            // An empty list is caught below and only logged, so callers get no exception for it.
            if (!AllBldgs.Any()) throw new Exception("Cannot find connections within an empty building set");

            var stopwatch = Stopwatch.StartNew();

            RhinoApp.WriteLine("Filtering blockage...");
            // Keeps only blockage whose box overlaps some building box, to shrink the second
            // connection search.
            var perimMeshes = BLK.Where(blockage => AllBldgs.Any(
                    building => DoIntersect(building.BoundingBox, blockage.GetBoundingBox(false))
                )
            ).ToList();

            RhinoApp.WriteLine($"Blockage filtering ({BLK.Count} to {perimMeshes.Count}) completed in {stopwatch.ElapsedMilliseconds}ms");

            // Making list of building envelopes
            var EnvBreps = new List<Brep>();

            foreach (var bld in AllBldgs)
            {
                EnvBreps.Add(bld.EnvBrep);
            }

            // Finding connection bld to bld
            FindConnections.findConnections(EnvBreps, out var Connections);

            if (Connections != null)
                foreach (var con in Connections)
                {
                    ct.ThrowIfCancellationRequested();

                    // Each connection holds building A, face of A, building B, face of B, as
                    // indices into AllBldgs and faces.
                    var A = con[0];
                    var B = con[2];
                    var FaceA = con[1];
                    var FaceB = con[3];

                    // Twins are linked both ways so each face can reach its neighbour.
                    AllBldgs[A].faces[FaceA].twin = AllBldgs[B].faces[FaceB];
                    AllBldgs[B].faces[FaceB].twin = AllBldgs[A].faces[FaceA];

                    AllBldgs[A].faces[FaceA].Bcond = BoundaryCondition.adiabatic;
                    AllBldgs[B].faces[FaceB].Bcond = BoundaryCondition.adiabatic;
                }

            // Finding connection bld to perimeter block
            FindConnections.findConnections(EnvBreps, perimMeshes, out var ConnectionsPerimeter);
            if (ConnectionsPerimeter != null)
                foreach (var con in ConnectionsPerimeter)
                {
                    ct.ThrowIfCancellationRequested();

                    var A = con[0];
                    var FaceA = con[1];
                    // The blockage index and face are read but unused; only the building face
                    // changes.
                    _ = con[2];
                    _ = con[3];

                    // If a building is surface to surface adjacent to the perimeter block, it is protected from wind
                    // Perhaps in the future this need to be incorporated with another method to calculate 
                    // boundary layer effect on urban areas.
                    AllBldgs[A].faces[FaceA].Bcond = BoundaryCondition.adiabatic;
                }

            // Areas are computed only after all boundary conditions are set, since adjacency
            // changes them.
            foreach (var building in AllBldgs)
            {
                ct.ThrowIfCancellationRequested();

                building.calculateAreas();
                building.IsNetworked = true;
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown; any other failure is only logged, which leaves buildings
            // un-networked.
            throw;
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine("findConnections failed " + e.Message);
        }
    }

    private static void GroupRenaming(List<Building> AllBldgs)
    {
        try
        {
            // bldGroup may consist of ids. We need to rename these group names so that they don't get mixed with congclustering

            var intGroups = new Dictionary<string, string>();
            var n = 0;
            // Only Guid-shaped group IDs are renamed, each distinct one to Group0, Group1 and so
            // on in order of first sight.
            for (var i = 0; i < AllBldgs.Count; i++)
                if (Guid.TryParse(AllBldgs[i].groupID, out _))
                {
                    if (!intGroups.ContainsKey(AllBldgs[i].groupID))
                    {
                        intGroups.Add(AllBldgs[i].groupID, "Group" + n);
                        n++;
                    }
                }


            for (var i = 0; i < AllBldgs.Count; i++)
                if (intGroups.ContainsKey(AllBldgs[i].groupID))
                {
                    AllBldgs[i].groupID = intGroups[AllBldgs[i].groupID];
                }
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine("group renaming " + e.Message);
        }
    }

    /// <summary>
    /// Connections and group names must be fixed before sensors are built and buildings grouped.
    /// </summary>
    public static CityModel Run(List<Building> allBldgs, List<Brep> blk, Mesh completeScene, Library library, Action onBuildingComplete, CancellationToken ct = default)
    {
        // Making connections and calculating building areas
        SB_FindConnections(allBldgs, blk, ct);

        GroupRenaming(allBldgs);

        RhinoApp.WriteLine("UMI energy: Building sensors...");
        allBldgs = new BuildSensors(allBldgs).Run(onBuildingComplete, ct);
        RhinoApp.WriteLine("UMI energy: Built sensors.");

        return new CityModel(
            BuildingGroup.sortTaggedBuildings(allBldgs),
            completeScene,
            library
        );
    }

    /// <summary>
    /// Check if two <see cref="BoundingBox"/>es intersect
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns><see langword="true"/> if any part of a overlaps b</returns>
    private static bool DoIntersect(BoundingBox a, BoundingBox b)
    {
        // Inclusive comparisons, so boxes that only touch at a face count as intersecting.
        return a.Min.X <= b.Max.X &&
               a.Max.X >= b.Min.X &&
               a.Min.Y <= b.Max.Y &&
               a.Max.Y >= b.Min.Y &&
               a.Min.Z <= b.Max.Z &&
               a.Max.Z >= b.Min.Z;
    }

    private class BuildSensors
    {
        private List<Building> AllBldgs;

        public BuildSensors(List<Building> _AllBldgs)
        {
            AllBldgs = _AllBldgs;
        }

        public List<Building> Run(Action onBuildingComplete, CancellationToken ct)
        {
            // Buildings are processed in parallel, so onBuildingComplete may be called from
            // several threads at once.
            Parallel.For(0, AllBldgs.Count, i =>
            {
                ct.ThrowIfCancellationRequested();

                AllBldgs[i].BuildFaceMeshes(ct);
                AllBldgs[i].generateEnvelopeFaceSensors(ct);
                AllBldgs[i].BuildFacadeSensors(ct);

                ct.ThrowIfCancellationRequested();
                onBuildingComplete();
            });

            return AllBldgs;
        }
    }
}

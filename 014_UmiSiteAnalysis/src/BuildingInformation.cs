using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;

namespace Umi.SiteAnalysis;

/// <summary>
/// The gross floor area and height of a building whose geometry is a solid.
/// </summary>
public class BuildingInformation
{
    private BuildingInformation(double grossFloorArea, double height)
    {
        GrossFloorArea = grossFloorArea;
        Height = height;
    }

    public double GrossFloorArea { get; }
    public double Height { get; }

    // Null for a building that is not a solid or has no floor area or height.
    public static BuildingInformation TryCreate(IUmiBuilding building) =>
        building.Geometry?.AsSolidBrep() != null && building.GrossFloorArea is double area && building.Height is double height
            ? new BuildingInformation(area, height)
            : null;
}

/*
 * Gives a read-only view of a building: geometry, id, name, visibility, template, and sizes. All
 * numeric members are nullable, so callers must handle missing values. UmiBuilding derives height,
 * volume, floor count, actual floor-to-floor distance, gross floor area and occupancy instead of
 * storing them.
 */
using System;
using Basilisk.Core;
using Rhino.Geometry;

namespace Umi.RhinoServices.Buildings
{
    public interface IUmiBuilding
    {
        string EnergySimulatorName { get; }

        int? FloorCount { get; }

        double? FloorToFloorDistanceActual { get; }

        double? FloorToFloorDistanceRequested { get; }

        GeometryBase Geometry { get; }

        double? GrossFloorArea { get; }

        Guid Id { get; }

        bool IsVisible { get; }

        double? Height { get; }

        string Name { get; }

        int? Occupancy { get; }

        double? OccupantDensity { get; }

        string TemplateName { get; }

        BuildingTemplate Template { get; }

        double? Volume { get; }

        double? WindowToWallRatioE { get; }

        double? WindowToWallRatioN { get; }

        double? WindowToWallRatioRoof { get; }

        double? WindowToWallRatioS { get; }

        double? WindowToWallRatioW { get; }
    }
}

/*
 * Collects what the preview factories need from one building: its geometry as a Brep, the
 * floor-to-floor distance, and the window-to-wall ratios for each facade direction and the roof. A
 * missing ratio becomes 0 through GetValueOrDefault, while a missing floor height stays null.
 * Disposing the object disposes the Brep, so any previews derived from it must be created first.
 */
using System;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class PreviewGenerationInfo : IDisposable
    {
        public PreviewGenerationInfo(IUmiBuilding building)
        {
            Geometry = building.Geometry.AsSolidBrep();
            FloorToFloorDistance = building.FloorToFloorDistanceActual;
            WwrE = building.WindowToWallRatioE.GetValueOrDefault();
            WwrN = building.WindowToWallRatioN.GetValueOrDefault();
            WwrRoof = building.WindowToWallRatioRoof.GetValueOrDefault();
            WwrS = building.WindowToWallRatioS.GetValueOrDefault();
            WwrW = building.WindowToWallRatioW.GetValueOrDefault();
        }

        public Brep Geometry { get; }
        public double? FloorToFloorDistance { get; }
        public double WwrE { get; }
        public double WwrN { get; }
        public double WwrRoof { get; }
        public double WwrS { get; }
        public double WwrW { get; }

        public void Dispose()
        {
            Geometry?.Dispose();
        }
    }
}

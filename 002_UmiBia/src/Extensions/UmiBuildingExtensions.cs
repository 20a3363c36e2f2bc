/*
 * Turns an umi building into a thermal model. The building solid is sliced into one brep per
 * floor, and each brep becomes a zone sharing the template core's settings. Faces then get windows
 * from the ratio of their nearest compass direction, and launch settings with hourly output are
 * attached. Other helpers name buildings, recognise farm simulators and read the crop name from
 * the template name.
 */
using ArchsimLib;
using ArchsimLib.Objects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;
using Umi.Energy.BasiliskInterop;

namespace Umi.Bia.Extensions
{
    public static class UmiBuildingExtensions
    {
        public static IEnumerable<Brep> FloorBreps(this IUmiBuilding building, double eps = 0.01)
        {
            // Yields nothing when floor height is unknown or the geometry has no solid brep.
            if (building.FloorToFloorDistanceActual is double floorHeight)
            {
                var unlimitedBrep = building.Geometry.AsSolidBrep();
                if (unlimitedBrep != null)
                {
                    var bbox = unlimitedBrep.GetBoundingBox(false);

                    for (int iFloor = 0; iFloor < building.FloorCount; iFloor++)
                    {
                        // The base plane faces down and the cap plane faces up, so the trims
                        // discard what lies below and above the floor. With height 3, floor 1
                        // spans 3 to 6 above the box minimum.
                        var basePlane = new Plane(bbox.Min + iFloor * floorHeight * Vector3d.ZAxis, -Vector3d.ZAxis);
                        var capPlane = new Plane(bbox.Min + ((iFloor + 1) * floorHeight) * Vector3d.ZAxis, Vector3d.ZAxis);

                        // The first floor skips the base trim and the last skips the cap trim, so
                        // the top floor keeps anything above its nominal height.
                        var floorBrep = iFloor == 0 ? unlimitedBrep : unlimitedBrep.Trim(basePlane, eps).FirstOrDefault();
                        var b = iFloor == building.FloorCount - 1 ?
                            floorBrep :
                            floorBrep?.Trim(capPlane, eps).FirstOrDefault();

                        // Floors whose trim fails are skipped, which shifts the indices
                        // LinkedZones uses for zone names.
                        if (b != null)
                            yield return b;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each horizontal axis to that side's ratio, with null ratios read as 0.
        /// </summary>
        private static readonly Dictionary<Vector3d, Func<IUmiBuilding, double>> closestWwrs = new()
        {
            { Vector3d.YAxis, b => b.WindowToWallRatioN! ?? 0 },
            { -Vector3d.YAxis, b => b.WindowToWallRatioS! ?? 0},
            { Vector3d.XAxis, b => b.WindowToWallRatioE! ?? 0 },
            { -Vector3d.XAxis, b => b.WindowToWallRatioW! ?? 0 }
        };

        public static string Identifier(this IUmiBuilding building)
        {
            // Blank names fall back to the building id.
            if (!string.IsNullOrWhiteSpace(building.Name))
                return building.Name;

            return $"{building.Id}";
        }

        public static List<Zone> LinkedZones(this IUmiBuilding building)
        {
            var zoneSettings = building.LoadZoneSettings();

            // Zones are named "<id>_<index>" and share one settings instance; the uncapped brep is
            // used if capping holes returns null.
            return building.FloorBreps()
                    .Select((b, i) => new Zone(b.CapPlanarHoles(0.01) ?? b, $"{building.Id}_{i}")
                    {
                        Settings = zoneSettings
                    })
                    .ToList();
        }

        /// <summary>
        /// Every floor of a farm takes the template's core zone.
        /// </summary>
        public static ZoneDefinition LoadZoneSettings(this IUmiBuilding building) => Conversion.Convert(building.Template.Core);

        /// <summary>
        /// Exact, case-sensitive comparison against the two farm simulator names.
        /// </summary>
        public static bool IsFarm(this IUmiBuilding building)
            => building.EnergySimulatorName == "HARVEST Closed Farm Simulator (no windows)" 
            || building.EnergySimulatorName == "HARVEST Greenhouse Simulator";

        /// <summary>
        /// Half the occupancy, truncated: 7 gives 3, and null gives 0.
        /// </summary>
        public static int MealOccupancy(this IUmiBuilding building) => (int)((building.Occupancy ?? 0) * 0.5);

        public static ThermalModel ThermalModel(this IUmiBuilding building, ArchsimLib.Library lib, Mesh scene, 
            string workDir = null, string idfNameWithoutExtension = null)
        {
            // Windows are inserted before the model is built, so the model receives faces that
            // already carry them.
            var zones = building.LinkedZones();
            // Only buildings whose simulator uses windows keep non-zero ratios, so closed farms get none.
            foreach (var face in zones.SelectMany(z => z.faces).Where(f => building.Wwr(f.Normal, true) > 0))
                face.InsertWindow(building.Wwr(face.Normal, true), Conversion.Convert(building.Template.Windows));

            var settings = building.ThermalModelSettings(workDir, idfNameWithoutExtension);

            // The scene mesh becomes an unnamed shading object, and the library is attached after
            // construction.
            return new ThermalModel(zones, new ShadingObject(scene, ""), settings) { Library = lib };
        }

        public static ThermalModelSettingsContainer ThermalModelSettings(
            this IUmiBuilding building, string workDir, string idfNameWithoutExtension)
        {
            return new ThermalModelSettingsContainer()
            {
                LaunchSettings = new LauncherSettings()
                {
                    EPDIR = UmiPaths.EnergyPlus,
                    WORKDIR = workDir,
                    PROJNAME = idfNameWithoutExtension,
                },
                OutputResolution = "Hourly"
            };
        }

        public static string VegetableName(this IUmiBuilding building)
        {
            if (building.TemplateName == null)
                return null;

            // The match is unanchored and the first segment excludes underscores:
            // "CEA_Closed_Lettuce" yields "Lettuce", and "CEA_A_B_C" yields "B_C".
            var match = Regex.Match(building.Template.Name, @"CEA_[^_]+_(.+)");

            if (!match.Success)
                return null;

            return match.Groups[1].Captures[0].Value;
        }

        public static double Wwr(this IUmiBuilding building, Vector3d faceNormal, bool allowSkylight)
        {
            // For a wall normal (0.6, 0.8, 0), the angle is 36.9° to +Y and 53.1° to +X, so the
            // north ratio applies.
            if (faceNormal.IsPerpendicularTo(Vector3d.ZAxis))
            {
                return closestWwrs.OrderBy(kvp => Vector3d.VectorAngle(faceNormal, kvp.Key))
                    .First()!
                    .Value
                    .Invoke(building);
            }
            else if (allowSkylight && faceNormal.IsParallelTo(Vector3d.ZAxis, 45) == 1)
            {
                return building.WindowToWallRatioRoof ?? 0;
            }

            return 0;
        }
    }
}

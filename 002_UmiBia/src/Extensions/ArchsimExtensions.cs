/*
 * Builds thermal-model content and reads its results. Faces get a type, construction and boundary
 * condition, plus windows scaled to a window-to-wall ratio, and stacked zones are joined through a
 * shared slab. WriteIdf writes the model and its shading as one IDF file in the work directory.
 * EsoPath points at an .eso file with the same work directory and project name, which
 * LoadZoneVariables reads. LoadResults turns those variables and the crop's growing figures into
 * one farm result, so the simulation must already have produced that .eso file.
 */
using ArchsimLib;
using ArchsimLib.Objects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Umi.Bia.Results;
using Umi.Bia.EnergyPlus;
using Basilisk.Core;
using System.Collections;

namespace Umi.Bia.Extensions
{
    public static class ArchsimExtensions
    {
        /// <summary>
        /// Example: WORKDIR "run" and PROJNAME "farm" give "run/farm.eso"; ChangeExtension replaces
        /// any extension already in PROJNAME.
        /// </summary>
        public static string EsoPath(this ThermalModel tm)
            => Path.ChangeExtension(Path.Combine(tm.settings.LaunchSettings.WORKDIR, tm.settings.LaunchSettings.PROJNAME), "eso");

        /// <summary>
        /// Scaling by the square root of the ratio reduces area by the ratio itself: wwr 0.25
        /// scales lengths by 0.5 and area to a quarter of the face, centred on the face's
        /// bounding-box centre.
        /// </summary>
        public static bool InsertWindow(this Face face, double wwr, ArchsimLib.WindowSettings settings)
        {
            var bbox = face.Face.GetBoundingBox(false);
            var center = bbox.PointAt(0.5, 0.5, 0.5);

            // The copy keeps the face's own brep untouched by the scale transform.
            var window = (Brep)face.Face.Duplicate();
            var result = window.Transform(Transform.Scale(center, Math.Sqrt(wwr)));
            // On success the window is added with id "<faceId>:w"; otherwise the unused copy is
            // disposed and false is returned.
            if (result)
                face.AddWindow(new Window(window, face, face.Id + ":w", settings));
            else
                window.Dispose();
            return result;
        }

        public static void LinkToZoneAbove(this Zone below, Zone above, string slabConstruction)
        {
            // The lower zone's roof and the upper zone's floor become one shared slab: each is
            // re-typed to face the other and names the other as its boundary object.
            var lowerRoof = below.faces.FirstOrDefault(f => f.TypeRhino == FaceType.Roof);
            var upperFloor = above.faces.FirstOrDefault(f => f.TypeRhino == FaceType.Floor);

            // Only the first roof and first floor are linked; if either zone lacks one, neither
            // face is changed.
            if (lowerRoof != null && upperFloor != null)
            {
                lowerRoof.SetOrientationAndMaterial_IDF(FaceType.Ceiling, slabConstruction, "Surface", false, false, "0");
                lowerRoof.OutsideBoundaryConditionObject = upperFloor.Id;
                upperFloor.SetOrientationAndMaterial_IDF(FaceType.Floor, slabConstruction, "Surface", false, false, "0");
                upperFloor.OutsideBoundaryConditionObject = lowerRoof.Id;
            }
        }

        public static CreatedFarmSimulationResults LoadResults(this ThermalModel tm, Guid id, string name, Vegetable vegetable, Basilisk.Core.ZoneDefinition zone, double floorHeight, double workers, bool isGreenHouse)
        {
            // Variables are grouped by name; a name with no entries yields an empty group rather
            // than an exception.
            var lookup = tm.LoadZoneVariables().ToLookup(v => v.Name);

            var copCooling = zone.Conditioning.CoolingCoeffOfPerf;
            var copHeating = zone.Conditioning.HeatingCoeffOfPerf;
            // Floor area is summed over every zone in the model, not just one floor.
            var totalFloorArea = tm.Zones.Sum(z => z.floorarea);
            // Yield per growing area comes from the zone's daily photosynthetic light, which
            // depends on its lighting target and schedule.
            var ppfdArea = vegetable.GrownMassPerGrowingAreaPerYear(zone.PhotosyntheticallyActiveRadiation());
            double growingArea = 0;
            // Greenhouse growing area depends on floor area alone; the closed farm also uses floor
            // height.
            if (isGreenHouse)
            { 
                growingArea = vegetable.GrowingAreaGreenhouse(totalFloorArea); 
            }
            else
            {
                growingArea = vegetable.GrowingArea(totalFloorArea, floorHeight);
            }
            
            // Example: a yield of 30 per unit area over 100 of growing area gives 3000 grown mass,
            // before MarketableMass converts it.
            var vegMassImaginary = ppfdArea * growingArea;
            var vegMass = vegetable.MarketableMass(vegMassImaginary);
            var workingArea = vegetable.WorkingAreaM2(totalFloorArea);

            return new CreatedFarmSimulationResults(
                objectId: id,
                name: name,
                cropName: vegetable.Name,
                totalArea: tm.Zones.Sum(z => z.floorarea),
                workers: workers,
                cooling: lookup["Zone Ideal Loads Supply Air Total Cooling Energy"].Select(
                    v => v.Values).ToArray().ToKwhArray(copCooling),
                domesticHotWater: lookup["Water Use Equipment Heating Energy"].Select(
                    v => v.Values).ToArray().ToKwhArray(1),
                equipment: lookup["Water Use Equipment Heating Energy"].Select(
                    v => v.Values).ToArray().ToKwhArray(1),
                heating: lookup["Zone Ideal Loads Supply Air Total Heating Energy"].Select(
                    v => v.Values).ToArray().ToKwhArray(copHeating),
                grossYield: ppfdArea,
                growingArea: growingArea,
                grownMass: vegMassImaginary,
                lighting: lookup["Zone Lights Electric Energy"].Select(
                    v => v.Values).ToArray().ToKwhArray(1),
                temperature: lookup["Zone Operative Temperature"].Select(v => v.Values).ToArray().AverageLists().ToArray(),
                maxTemperature: zone.MaxTemperature(),
                minTemperature: zone.MinTemperature(),
                workingAreaM2: workingArea,
                marketableMass: vegMass,
                lightingSchedule: zone.Loads.LightsAvailabilitySchedule.SingleDaySchedule().Values,
                isGreenHouse: isGreenHouse
            );
        }

        public static IEnumerable<ZoneVariable> LoadZoneVariables(this ThermalModel tm) =>
            ZoneVariable.LoadAll(tm.EsoPath());

        /// <summary>
        /// These four setters differ only in face type, boundary condition, the two flags and the
        /// trailing value. Roof and facade pass "Outdoors" with both flags true, while floor and
        /// ground pass false.
        /// </summary>
        public static void SetAdiabaticFloor(this Face face, string construction) =>
            face.SetOrientationAndMaterial_IDF(FaceType.Floor, construction, "Adiabatic", false, false, "0");

        public static void SetRoof(this Face face, string construction) =>
            face.SetOrientationAndMaterial_IDF(FaceType.Roof, construction, "Outdoors", true, true, "0");

        public static void SetGround(this Face face, string construction) =>
            face.SetOrientationAndMaterial_IDF(FaceType.Ground, construction, "Ground", false, false, "1");

        public static void SetFacade(this Face face, string construction) =>
            face.SetOrientationAndMaterial_IDF(FaceType.Facade, construction, "Outdoors", true, true, "0.5");

        /// <summary>
        /// Without a path the file goes to WORKDIR/PROJNAME.idf, matching the name EsoPath expects.
        /// An existing file is overwritten, and the path used is returned.
        /// </summary>
        public static string WriteIdf(this ThermalModel model, string path = null)
        {
            if (path == null)
            {
                var file = Path.ChangeExtension(model.settings.LaunchSettings.PROJNAME, "idf");
                path = Path.Combine(model.settings.LaunchSettings.WORKDIR, file);
            }
                
            string txt = model.getIDFstring(model.Library);
            // Shading objects are appended after the model text, so both end up in one file.
            txt += ShadingObject.shadingToIDF(model.ShadingGeometry);
            File.WriteAllText(path, txt);

            return path;
        }
    }
}

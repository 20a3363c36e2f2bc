/*
 * Computes a site's floor area ratio and related statistics as a Rhino command. Run sums floor
 * area and takes the maximum height over visible buildings that yield building information, then
 * divides by the ground area of the site boundaries. It prints the results, stores them with
 * per-template totals on the plugin, and falsecolors buildings through the plugin's falsecolor
 * service. Any exception on that path is reported and the command fails.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;
using Umi.RhinoMaster.RhinoCommands;

namespace Umi.SiteAnalysis.RhinoCommands
{
    [Guid("F044DA07-47BB-44BB-A9B9-A760CDD94D89")]
    public class UmiCalculateSiteStats : UmiCommand
    {
        public override string EnglishName => "UmiCalculateSiteStats";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            // The plugin is needed later to store statistics and to supply the falsecolor service,
            // so the command stops early without it.
            var plugIn = SiteAnalysisPlugIn.Instance;
            if (plugIn == null)
            {
                RhinoApp.WriteLine("UMI error: The Site Analysis plugin is not loaded. Restart Rhino and report the problem to UMI support if it persists.");
                return Result.Failure;
            }

            Action<string> reportErrorMessage =
                msg => System.Windows.MessageBox.Show(msg, "FAR calculation error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

            Action<string> reportErrorMessageCommandLine =
                msg => RhinoApp.WriteLine(msg);

            // Errors raised in the try block go to a message box only in interactive mode;
            // scripted runs write to the command line instead.
            var errorHandler = mode == RunMode.Interactive ? reportErrorMessage : reportErrorMessageCommandLine;

            try
            {
                // The old layer name only triggers a warning; the calculation still continues.
                if (UmiLayers.CheckForOldGroundLayer(doc))
                {
                    if (mode == RunMode.Interactive)
                    {
                        System.Windows.MessageBox.Show("An UMI layer called \"Ground\" was detected. This is an old layer name; new versions of UMI expect it to be named \"Site boundary\". Please rename it or the FAR calculation may not work correctly.",
                            "Old layer name detected", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }
                    else
                    {
                        RhinoApp.WriteLine("An UMI layer called \"Ground\" was detected. This is an old layer name; new versions of UMI expect it to be named \"Site boundary\". Please rename it or the FAR calculation may not work correctly.");
                    }
                }
                // Buildings for which TryCreate returns null are dropped by OfType, so they count
                // toward neither floor area nor height.
                var buildingInfo = context.Buildings.Visible.Select(BuildingInformation.TryCreate).OfType<BuildingInformation>().ToArray();

                var grossFloorArea = buildingInfo.Sum(info => info.GrossFloorArea);

                var maxHeight = buildingInfo.Max(info => info.Height);

                // The tolerance handed to surface extraction is 2.1 times the model tolerance, for
                // example 0.021 when the model tolerance is 0.01.
                var groundArea = CalculateGroundArea(doc.UmiSite().SiteBoundary(true), doc.ModelAbsoluteTolerance * 2.1);

                var floorAreaRatio = grossFloorArea / groundArea;

                RhinoApp.WriteLine($"Total ground area: {groundArea:f2}");
                RhinoApp.WriteLine($"Gross floor area: {grossFloorArea:f2}");
                RhinoApp.WriteLine($"Site FAR: {floorAreaRatio:f2}");

                // Save site stats
                plugIn.LastCalculatedStatistics = new SiteStatistics(groundArea, grossFloorArea, maxHeight,
                    CalculateTemplateStatistics(context.Buildings.Visible, plugIn.CurrentFalsecolorService).ToArray());

                // Falsecolor buildings
                context.FalsecolorBuildings(context.Buildings.All, plugIn.CurrentFalsecolorService.GetBuildingColor);

                // Template totals saved above group all visible buildings, including ones the
                // information filter dropped, while falsecolor covers all buildings.
                return Result.Success;
            }
            catch (Exception e)
            {
                errorHandler(e.Message);
                return Result.Failure;
            }
        }

        /// <summary>
        /// Multiplies floor count (height over floor-to-floor distance) by average footprint
        /// (volume over height): height 30, spacing 3 and volume 6000 give 10 floors times 200, or
        /// 2000.
        /// </summary>
        private static double CalculateGrossFloorArea(IEnumerable<IUmiBuilding> buildings)
        {
            return buildings.Sum(b =>
            {
                var brep = b.Geometry.AsSolidBrep();
                if (brep == null)
                {
                    var n = string.IsNullOrEmpty(b.Name) ? b.Id.ToString() : b.Name;
                    throw new Exception($"Building {n} is not a brep. Please move this object off the UMI buildings layer before calculating site FAR.");
                }

                var height = brep.Height();
                // Buildings without an actual floor-to-floor distance use 3.0.
                var f2f = (double)(b.FloorToFloorDistanceActual ?? 3.0);
                var floors = height / f2f;
                // A null result from the nullable arithmetic becomes 0 instead of failing the sum.
                return (floors * (brep.Volume() / height)).GetValueOrDefault();
            });
        }

        private static double CalculateGroundArea(IEnumerable<RhinoObject> siteBoundaries, double eps)
        {
            if (!siteBoundaries.Any())
            {
                throw new Exception($"There is no site boundary set. FAR cannot be calulated.");
            }

            var surfaces = siteBoundaries
                .Select(o => o.Geometry.AsGroundObjectSurfaces(eps)).ToArray();

            // A single boundary that yields null fails the whole calculation rather than being
            // skipped.
            if (surfaces.Any(s => s == null))
            {
                throw new Exception($"There are invalid site boundary objects. Run the {nameof(UmiListObjects)} command and look for site boundary objects listed in red to fix them.");
            }

            // Each boundary can yield several surfaces; all are flattened and their areas summed.
            var breps = surfaces.SelectMany(x => x).Select(s => AreaMassProperties.Compute(s)).ToArray();

            var groundArea = breps.Sum(s => s.Area);

            return groundArea;
        }

        private static IEnumerable<TemplateStatistics> CalculateTemplateStatistics(IEnumerable<IUmiBuilding> buildings, IFalsecolorService falsecolorService)
        {
            // Buildings without a template share one group; the groups and their totals are
            // computed lazily, when Run calls ToArray.
            return buildings.GroupBy(b => b.TemplateName ?? "<no template>")
                .Select(g => new TemplateStatistics(g.Key, g.Sum(b => b.GrossFloorArea), g.Sum(b => b.Occupancy), falsecolorService));
        }
    }
}

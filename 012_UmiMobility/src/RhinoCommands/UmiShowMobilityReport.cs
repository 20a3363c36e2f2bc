/*
 * Rhino command that shows an averaged mobility report for chosen UMI buildings, or for all of
 * them when nothing is picked. RunCommand resolves the buildings. BuildReportData reads their
 * stored results from MobilityPlugIn.Instance.Results and averages scores, penalties and
 * per-amenity reachability into a ReportData. BuildReportString formats that as text, with a
 * tab-separated section at the end, and the text is shown in a MobilityReportWindow. Buildings
 * without stored results are dropped, and no report is made if none remain or if any result lacks
 * its building.
 */
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Umi.Core;
using System.Text;
using Umi.RhinoServices.Extensions;
using Command = Rhino.Commands.Command;

namespace Umi.Mobility.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("bdbfd13f-adac-401e-8074-7fa94b4f1f64")]
    public class UmiShowMobilityReport : Command
    {
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently created command object.
        /// </summary>
        static UmiShowMobilityReport _instance;
        public UmiShowMobilityReport()
        {
            _instance = this;
        }

        public static UmiShowMobilityReport Instance => _instance;

        public override string EnglishName => "UmiShowMobilityReport";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (UmiContext.Current == null)
            {
                RhinoApp.WriteLine("Open an UMI project before attempting to create a mobility report.");
                return Result.Failure;
            }


            // Selection is optional, and Result.Nothing (nothing picked) is accepted alongside
            // Success.
            var result = RhinoGet.GetMultipleObjects(
                "Select departure buildings, or nothing for all umi buildings",
                true,
                ObjectType.Brep | ObjectType.Extrusion, //nothing is also ok and just means don't filter
                out var objs);
            if (result != Result.Success && result != Result.Nothing)
            {
                return result;
            }

            // objs may be null when nothing was picked; the set is then empty and the filter below
            // keeps every building.
            var selectedIds = new HashSet<Guid>(objs?.Select(o => o.ObjectId) ?? Enumerable.Empty<Guid>());

            // If the selection holds no UMI buildings, this sequence is empty and the command
            // stops with a message.
            var buildings = UmiContext.Current.Buildings.All.Where(b => !selectedIds.Any() || selectedIds.Contains(b.Id)).ToList();
            if (!buildings.Any())
            {
                RhinoApp.WriteLine("No UMI buildings found to create a mobility report for.");
                return Result.Failure;
            }
            var data = BuildReportData(buildings);

            if (data == null)
            {
                RhinoApp.WriteLine("No mobility results available. Please re-run the mobility simulation.");
                return Result.Failure;
            }

            var str = BuildReportString(data);

            var box = new MobilityReportWindow
            {
                Title = "umi mobility report",
                ReportBox = { Text = str }
            };

            box.Show();

            return Result.Success;
        }

        private static ReportData BuildReportData(IEnumerable<IUmiBuilding> buildings)
        {
            if (!buildings.Any())
            {
                throw new ArgumentException("A walkability report cannot be built from an empty object set", "objs");
            }

            var data = new ReportData();

            // Skip(1) is empty only when there is exactly one building, which is named by its
            // Name, or by its Id if the name is empty. Several buildings get a null Identifier,
            // which the report text treats as an average.
            if (!buildings.Skip(1).Any())
            {
                data.Identifier = !string.IsNullOrEmpty(buildings.First().Name)
                    ? buildings.First().Name
                    : buildings.First().Id.ToString();
            }
            else
            {
                data.Identifier = null;
            }
                

            var resultsDict = MobilityPlugIn.Instance.Results;

            // Buildings with no entry in the results dictionary yield null and are filtered out,
            // so all averages cover only simulated buildings.
            var resultsArray = buildings.Select(b =>
            {
                resultsDict.TryGetValue(b.Id, out var r);
                return r;
            }).Where(b => b != null).ToArray();

            if (!resultsArray.Any() || resultsArray.Any(b => b.Building == null))
            {
                return null;
            }

            // The int? cast truncates the mean. For example, scores 72 and 75 average 73.5 and are
            // reported as 73.
            data.Walkability = (int?)resultsArray.Average(b => b.Walkability);
            data.Bikeability = (int?)resultsArray.Average(b => b.Bikeability);
            // Penalties are per-building fractions whose mean is scaled by 100 and truncated. For
            // example, 0.034 and 0.05 average 0.042, which gives 4 points.
            data.BlockLengthPenalty = (int)(resultsArray.Average(b => b.Building.BlockLengthPenalty) * 100);
            data.IntersectionDensityPenalty = (int)(resultsArray.Average(b => b.Building.IntersectionDensityPenalty) * 100);

            // Sum of the global weights of the first building's categories, used to scale each
            // category's deduction onto a 0–100 range.
            var maxGlobalWeight = resultsArray.First().Building.Destinations.Keys.Sum(a => a.GlobalWeight);

            data.Amenities = resultsArray
                .SelectMany(b => b.Building.Destinations)
                .GroupBy(kvp => kvp.Key.Name)
                .Select(group =>
                {
                    var name = group.Key;
                    // Required is the destination count of the group's first entry. Found is the
                    // mean count of destinations whose distance is not positive infinity, so it
                    // can be fractional.
                    var required = group.First().Value.Length;
                    var found = group.Average(kvp =>
                    {
                        var destinations = kvp.Value;

                        var unreachable = destinations.Count(d => double.IsPositiveInfinity(d.Distance));

                        return destinations.Length - unreachable;
                    });

                    var pointsDeducted = group.Average(kvp =>
                    {
                        var a = kvp.Key;
                        var unreachable = kvp.Value.Count(d => double.IsPositiveInfinity(d.Distance));
                        var idealWeight = a.DestinationWeights.Sum();

                        // Unreachable destinations are charged from the end of the weight list.
                        // With weights 3,2,1 (ideal 6) and one unreachable, the lost share is 1/6;
                        // times GlobalWeight 20, divided by maxGlobalWeight 100, times 100, this
                        // gives about 3.3 points.
                        return (a.DestinationWeights
                                    .Reverse()
                                    .Take(unreachable)
                                    .Sum()
                                 / idealWeight)
                               * a.GlobalWeight
                               / maxGlobalWeight
                               * 100;
                    });

                    return new ReportData.AmenityData
                    {
                        Name = name,
                        Found = found,
                        PointsDeducted = pointsDeducted,
                        Required = required
                    };
                })
                .ToArray();

            // Walkability category scores are averaged across buildings by category name.
            // CategoryMax is the global weight from the group's first entry.
            data.WalkabilityExcelData = resultsArray
                .SelectMany(b => b.WalkabilityCategoryScores)
                .GroupBy(kvp => kvp.Key.Name)
                .Select(group =>
                {
                    var name = group.Key;
                    var score = group.Average(kvp => kvp.Value);
                    var categoryMax = group.First().Key.GlobalWeight;

                    return new ReportData.ExcelData
                    {
                        Name = name,
                        CategoryScore = score,
                        CategoryMax = categoryMax
                    };
                })
                .ToArray();

            return data;
        }

        internal static string BuildReportString(ReportData data)
        {
            var str = new StringBuilder();

            // A null or empty Identifier marks a report averaged over several buildings.
            if (string.IsNullOrEmpty(data.Identifier))
            {
                str.AppendLine("Average mobility report for multiple buildings\n");
            }
            else
            {
                str.AppendFormat("Mobility report for building {0}\n\n", data.Identifier);
            }

            if (data.Walkability.HasValue)
            {
                str.AppendFormat("Walkability: {0}/100\n", data.Walkability.Value);
            }

            if (data.Bikeability.HasValue)
            {
                str.AppendFormat("Bikeability: {0}/100\n", data.Bikeability.Value);
            }

            str.AppendLine();

            foreach (var a in data.Amenities)
            {
                // Found and PointsDeducted are truncated to whole numbers for display.
                str.AppendFormat(
                    "{0}: {1}/{2} found ({3} points deducted)\n",
                    a.Name,
                    (int)a.Found,
                    a.Required,
                    (int)a.PointsDeducted);
            }

            str.AppendLine();

            str.AppendFormat("{0} point(s) deducted for too-long blocks\n", data.BlockLengthPenalty);
            str.AppendFormat("{0} point(s) deducted for too-sparse intersections\n", data.IntersectionDensityPenalty);

            str.AppendLine();
            str.AppendLine("Due to distance penalties and rounding, the deduction totals might not match the scores exactly");

            str.AppendLine();
            str.AppendLine("Excel data:");

            // Rows are tab-separated as name, score with two decimals, and maximum, followed by
            // the two penalty rows.
            foreach(var a in data.WalkabilityExcelData)
            {
                str.AppendFormat("{0}\t{1:F2}\t{2}\n", a.Name, a.CategoryScore, a.CategoryMax);
            }

            str.AppendFormat("Block length penalty\t{0}\t\n", data.BlockLengthPenalty);
            str.AppendFormat("Intersection density penalty\t{0}\t\n", data.IntersectionDensityPenalty);

            return str.ToString();
        }

        internal class ReportData
        {
            public string Identifier { get; set; }
            public double? Walkability { get; set; }
            public double? Bikeability { get; set; }

            public double BlockLengthPenalty { get; set; }
            public double IntersectionDensityPenalty { get; set; }

            public ICollection<AmenityData> Amenities { get; set; }

            public ICollection<ExcelData> WalkabilityExcelData { get; set; }

            public class AmenityData
            {
                public string Name { get; set; }
                public double Found { get; set; }
                public double PointsDeducted { get; set; }
                public int Required { get; set; }
            }

            public class ExcelData
            {
                public string Name { get; set; }
                public double CategoryMax { get; set; }
                public double CategoryScore { get; set; }
            }
        }
    }
}

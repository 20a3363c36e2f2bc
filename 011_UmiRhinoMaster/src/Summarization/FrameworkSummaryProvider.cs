/*
 * Supplies the "framework" summary: per-feature properties merged from a feature's building parts,
 * and a project-level dictionary. FeatureProperties copies the parts into one array, then yields
 * eleven named values, each computed only when the caller reaches it. Counts, areas and heights
 * are summed. The name comes from the first part and template names are joined. Use type depends
 * on part count, and window-to-wall ratios are floor-area-weighted per orientation. ProjectData
 * copies context fields and resolves a location from the weather file, falling back to placeholder
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Umi.Core;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Summarization;
using Umi.RhinoServices.Weather;

namespace Umi.RhinoMaster.Summarization
{
  public class FrameworkSummaryProvider : ISummaryProvider
  {
    #region Construction
    public FrameworkSummaryProvider()
    {
      // Read once from the executing assembly's version, with "UNKNOWN" when it has none.
      Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "UNKNOWN";
    }
    #endregion

    #region ISummaryProvider Members
    public IEnumerable<string> FeaturePropertyKeys { get { return Enumerable.Empty<string>(); } }

    public string Name { get { return "framework"; } }

    public string Version { get; }

    public IEnumerable<FeatureProperty> FeatureProperties(IEnumerable<IUmiBuilding> buildings, UmiContext context)
    {
      // Materialised so the source is enumerated once for all eleven values, and so FeatureUseType
      // gets an ICollection with a Count.
      var buildingsArray = buildings.ToArray();
      yield return new FeatureProperty("FloorCount", FeatureFloorCount(buildingsArray));
      yield return new FeatureProperty("GrossFloorArea", FeatureGrossFloorArea(buildingsArray));
      yield return new FeatureProperty("Height", FeatureHeight(buildingsArray));
      yield return new FeatureProperty("Name", FeatureName(buildingsArray));
      yield return new FeatureProperty("Occupancy", FeatureOccupancy(buildingsArray));
      yield return new FeatureProperty("TemplateName", FeatureTemplateName(buildingsArray));
      yield return new FeatureProperty("UseType", FeatureUseType(buildingsArray));
      yield return new FeatureProperty("WwrE", FeatureWwrE(buildingsArray));
      yield return new FeatureProperty("WwrN", FeatureWwrN(buildingsArray));
      yield return new FeatureProperty("WwrS", FeatureWwrS(buildingsArray));
      yield return new FeatureProperty("WwrW", FeatureWwrW(buildingsArray));
    }

    public object ProjectData(UmiContext context)
    {
      return new Dictionary<string, object?> {
        { "projectName", context.ProjectName },
        { "projectSettings", context.ProjectSettings },
        { "header", context.SummaryHeader },
        { "epwLocation", EpwLocation(context.WeatherFilePath) },
        { "version", Version }
      };
    }
    #endregion

    #region Summary
    private int? FeatureFloorCount(IEnumerable<IUmiBuilding> parts)
    {
      // Nullable Sum skips null values and gives 0, not null, when all are null or there are no
      // parts: counts 3, null, 2 give 5.
      return parts.Sum(p => p.FloorCount);
    }

    private double? FeatureGrossFloorArea(IEnumerable<IUmiBuilding> parts)
    {
      // Same null handling as the floor count: areas 100.5 and null give 100.5.
      return parts.Sum(p => p.GrossFloorArea);
    }

    private double? FeatureHeight(IEnumerable<IUmiBuilding> parts)
    {
      // e.g. attic heights should be cumulative
      return parts.Sum(p => p.Height);
    }

    private string? FeatureName(IEnumerable<IUmiBuilding> parts)
    {
      // First throws on an empty sequence, so this needs at least one part, and only the first
      // part's name is reported.
      return parts.First().Name;
    }

    private int? FeatureOccupancy(IEnumerable<IUmiBuilding> parts)
    {
      return parts.Sum(p => p.Occupancy);
    }

    private string? FeatureTemplateName(IEnumerable<IUmiBuilding> parts)
    {
      // Null names are dropped before joining: "A", null, "B" give "A/B"; all null gives null, not
      // an empty string.
      var templateNames = parts.Select(p => p.TemplateName).Where(p => p is not null).ToArray();
      if (!templateNames.Any())
      {
        return null;
      }

      return string.Join("/", templateNames);
    }

    private string? FeatureUseType(ICollection<IUmiBuilding> parts)
    {
      // With exactly one part this returns its template category, or null without a template; zero
      // parts reaches Single, which throws. Two or more parts always give "Mixed use", even when
      // their categories match.
      if (parts.Count <= 1)
      {
        return parts.Single().Template?.Category;
      }
      return "Mixed use";
    }

    private double? FeatureWwrE(IEnumerable<IUmiBuilding> parts)
    {
      // Parts missing either value are left out of both sums. Areas 100 and 300 with ratios 0.4
      // and 0.2 give (40 + 60) / 400 = 0.25.
      var applicableParts = parts.Where(p => p.GrossFloorArea is not null && p.WindowToWallRatioE is not null).ToArray();
      if (applicableParts.Length is 0)
      {
        return null;
      }
      // Area-weighted average (by floor area of parts)
      var totalFloorArea = applicableParts.Sum(b => b.GrossFloorArea);
      var weightedSum = applicableParts.Sum(b => b.GrossFloorArea * b.WindowToWallRatioE);
      return weightedSum / totalFloorArea;
    }

    private double? FeatureWwrN(IEnumerable<IUmiBuilding> parts)
    {
      // Same weighting as the east ratio, using the north values.
      var applicableParts = parts.Where(p => p.GrossFloorArea is not null && p.WindowToWallRatioN is not null).ToArray();
      if (applicableParts.Length is 0)
      {
        return null;
      }
      // Area-weighted average (by floor area of parts)
      var totalFloorArea = applicableParts.Sum(b => b.GrossFloorArea);
      var weightedSum = applicableParts.Sum(b => b.GrossFloorArea * b.WindowToWallRatioN);
      return weightedSum / totalFloorArea;
    }

    private double? FeatureWwrS(IEnumerable<IUmiBuilding> parts)
    {
      // Same weighting as the east ratio, using the south values.
      var applicableParts = parts.Where(p => p.GrossFloorArea is not null && p.WindowToWallRatioS is not null).ToArray();
      if (applicableParts.Length is 0)
      {
        return null;
      }
      // Area-weighted average (by floor area of parts)
      var totalFloorArea = applicableParts.Sum(b => b.GrossFloorArea);
      var weightedSum = applicableParts.Sum(b => b.GrossFloorArea * b.WindowToWallRatioS);
      return weightedSum / totalFloorArea;
    }

    private double? FeatureWwrW(IEnumerable<IUmiBuilding> parts)
    {
      // Same weighting as the east ratio, using the west values.
      var applicableParts = parts.Where(p => p.GrossFloorArea is not null && p.WindowToWallRatioW is not null).ToArray();
      if (applicableParts.Length is 0)
      {
        return null;
      }
      // Area-weighted average (by floor area of parts)
      var totalFloorArea = applicableParts.Sum(b => b.GrossFloorArea);
      var weightedSum = applicableParts.Sum(b => b.GrossFloorArea * b.WindowToWallRatioW);
      return weightedSum / totalFloorArea;
    }
    #endregion

    #region Project
    private string EpwLocation(string? path)
    {
      // A missing weather path and an unreadable file give different placeholder texts, so callers
      // can tell the two cases apart.
      if (path is null)
      {
        return "(no location set)";
      }

      try
      {
        var file = EpwFile.Read(path);
        return file.Location;
      }
      catch
      {
        return "(location unknown)";
      }
    }
    #endregion
  }
}

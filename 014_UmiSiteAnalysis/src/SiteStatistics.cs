/*
 * Holds a site's areas, maximum height and per-template statistics and derives the floor area
 * ratio; sorting returns a new instance and leaves this one unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace Umi.SiteAnalysis;

public class SiteStatistics
{
    public SiteStatistics(double groundArea, double grossFloorArea, double maxHeight, TemplateStatistics[] templates)
    {
        GroundArea = groundArea;
        GrossFloorArea = grossFloorArea;
        MaxHeight = maxHeight;
        Templates = templates;
    }

    public double GroundArea { get; }
    public double GrossFloorArea { get; }
    public double MaxHeight { get; }
    public TemplateStatistics[] Templates { get; }

    /// <summary>
    /// 3000 over 1000 gives 3; zero ground area gives Infinity or NaN.
    /// </summary>
    public double FloorAreaRatio => GrossFloorArea / GroundArea;

    public SiteStatistics WithSortedTemplates(IComparer<TemplateStatistics> comparer) =>
        new(GroundArea, GrossFloorArea, MaxHeight, Templates.OrderBy(t => t, comparer).ToArray());
}

/*
 * A named source of summary output: per-building feature properties and project-wide data, both
 * computed from an UmiContext.
 */
using System.Collections.Generic;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;

namespace Umi.RhinoServices.Summarization
{
    public interface ISummaryProvider
    {
        string Name { get; }

        IEnumerable<FeatureProperty> FeatureProperties(IEnumerable<IUmiBuilding> featureComponents, UmiContext context);

        object ProjectData(UmiContext context);
    }
}

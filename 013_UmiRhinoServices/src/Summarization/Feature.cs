/*
 * Data shapes for one GeoJSON Feature. The lowercase property names follow the GeoJSON member
 * names, and type is fixed to "Feature". FeatureProperty carries one name/value pair, which
 * ProjectSummaryFactory copies into properties.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Summarization
{
    [SuppressMessage("Design", "CA1051:Do not declare visible instance fields", Justification = "Fields follow the GeoJSON specification")]
    internal class Feature
    {
        public string id { get; set; }

        public MultiPolygon geometry { get; set; }

        public IDictionary<string, object> properties { get; set; }

        public string type => "Feature";
    }

    public class FeatureProperty
    {
        public FeatureProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}

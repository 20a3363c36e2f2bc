/*
 * Pairs a building property key with the names of the given summary providers. The names are
 * copied into an array at construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace Umi.RhinoServices.Summarization
{
    internal class SummaryProviderBuildingKeyCollision
    {
        public SummaryProviderBuildingKeyCollision(string key, IEnumerable<ISummaryProvider> providers)
        {
            Key = key;
            ProviderNames = providers.Select(p => p.Name).ToArray();
        }

        public string Key { get; }

        public IEnumerable<string> ProviderNames { get; }
    }
}

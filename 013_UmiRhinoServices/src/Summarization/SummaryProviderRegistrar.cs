/*
 * A shared registry of summary providers. Registering a second provider whose name is equal
 * (ordinal string comparison) throws InvalidOperationException. KnownProviders exposes the live
 * list, so later enumerations of it include providers registered afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Umi.RhinoServices.Summarization
{
    internal class SummaryProviderRegistrar
    {
        private readonly List<ISummaryProvider> providers = new List<ISummaryProvider>();

        public static SummaryProviderRegistrar Instance { get; } = new SummaryProviderRegistrar();

        public void RegisterProvider(ISummaryProvider provider)
        {
            if (providers.Any(p => p.Name == provider.Name))
            {
                throw new InvalidOperationException($"A summary provider with the name '{provider.Name}' has already been registered");
            }

            providers.Add(provider);
        }

        public IEnumerable<ISummaryProvider> KnownProviders => providers;
    }
}

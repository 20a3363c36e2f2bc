/*
 * Pairs a resolved UMI context with the warnings gathered while resolving it, copying the warnings
 * into an array at construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace Umi.RhinoServices.Context
{
    internal class ContextResolution
    {
        public ContextResolution(UmiContext context, IEnumerable<string> warnings)
        {
            ResolvedContext = context;
            Warnings = warnings.ToArray();
        }

        public UmiContext ResolvedContext { get; }
        public IReadOnlyCollection<string> Warnings { get; }
    }
}

/*
 * A process-wide singleton list of project-settings handlers; Register appends without checking
 * for duplicates, and KnownHandlers exposes the live list read-only.
 */
using Rhino.PlugIns;
using System.Collections.Generic;

namespace Umi.RhinoServices.ModuleProjectSettings
{
    class ProjectSettingsHandlerRegistrar
    {
        private readonly List<IModuleProjectSettingsHandler> handlers = new List<IModuleProjectSettingsHandler>();

        public static ProjectSettingsHandlerRegistrar Instance { get; } = new();

        public IReadOnlyCollection<IModuleProjectSettingsHandler> KnownHandlers => handlers;

        public void Register(IModuleProjectSettingsHandler handler)
            => handlers.Add(handler);
    }
}

/*
 * Turns object ids into buildings, using a mutable settings cache and a template library;
 * createSettingsIfMissing defaults to true.
 */
using System;
using System.Collections.Generic;
using Basilisk.Core;
using Umi.RhinoServices.ObjectSettings;

namespace Umi.RhinoServices.Buildings
{
    internal interface IBuildingResolver
    {
        IEnumerable<IUmiBuilding> ResolveBuildings(IEnumerable<Guid> ids, IMutableObjectSettingsCache<CommonBuildingSettings> settingsCache, Library templateLibrary, bool createSettingsIfMissing = true);
    }
}

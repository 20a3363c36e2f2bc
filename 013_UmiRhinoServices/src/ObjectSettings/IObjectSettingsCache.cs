/*
 * Gives read-only access to settings objects by Guid: all of them, or one through TryGet.
 */
using System;
using System.Collections.Generic;
using Umi.Core;

namespace Umi.RhinoServices.ObjectSettings
{
    public interface IObjectSettingsCache<TSettings>
        where TSettings : SettingsObject, new()
    {
        IEnumerable<TSettings> All { get; }

        TSettings TryGet(Guid id);
    }
}

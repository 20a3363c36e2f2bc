/*
 * Extends the read-only cache with get-or-create, an All that can create missing entries, and
 * database flushing for all or chosen ids. The flush methods sit on a non-generic base interface.
 */
using System;
using System.Collections.Generic;
using Umi.Core;

namespace Umi.RhinoServices.ObjectSettings
{
    public interface IMutableObjectSettingsCache
    {
        void FlushToDatabase();

        void FlushToDatabase(IEnumerable<Guid> objectIds);
    }

    public interface IMutableObjectSettingsCache<TSettings> : IMutableObjectSettingsCache, IObjectSettingsCache<TSettings>
        where TSettings : SettingsObject, new()
    {
        IEnumerable<TSettings> All(bool createMissing);

        TSettings GetOrCreate(Guid id);
    }
}

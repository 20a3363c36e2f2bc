/*
 * Raises selection-change events: added settings objects, removed object ids, or a full clear with
 * no payload.
 */
using System;
using System.Collections.Generic;
using Umi.Core;

namespace Umi.RhinoServices.ObjectSettings
{
    public interface ISettingsSelectionEventSource<TSettings>
        where TSettings : SettingsObject, new()
    {
        event EventHandler<IEnumerable<TSettings>> SelectionAdded;

        event EventHandler SelectionCleared;

        event EventHandler<IEnumerable<Guid>> SelectionRemoved;
    }
}

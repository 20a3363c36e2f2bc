/*
 * Publishes BuildingsAdded and BuildingsRemoved events, each with its own event-args type.
 */
using System;

namespace Umi.RhinoServices.Buildings
{
    public interface IBuildingEventSource
    {
        event EventHandler<BuildingsAddedEventArgs> BuildingsAdded;

        event EventHandler<BuildingsRemovedEventArgs> BuildingsRemoved;
    }
}

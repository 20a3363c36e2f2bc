/*
 * Immutable message carried on the building-event queue: a set of building IDs plus whether they
 * were added or removed.
 */
using System;
using System.Collections.Generic;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class BuildingEvent
    {
        public BuildingEvent(IReadOnlyCollection<Guid> buildingIds, BuildingEventType eventType)
        {
            BuildingIds = buildingIds;
            EventType = eventType;
        }

        public IReadOnlyCollection<Guid> BuildingIds { get; }
        public BuildingEventType EventType { get; }
    }
}

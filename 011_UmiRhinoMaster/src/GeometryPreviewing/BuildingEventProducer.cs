/*
 * Turns building notifications into events on the blocking queue that BuildingEventConsumer reads.
 * For each addition notification, only the visible buildings are kept and enqueued as one Add
 * event. Each removal notification is enqueued as one Remove event. LoadBuildings lets callers
 * enqueue an Add batch directly, as the refresh path does.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class BuildingEventProducer
    {
        private readonly BlockingCollection<BuildingEvent> buildingEventQueue;

        public BuildingEventProducer(BlockingCollection<BuildingEvent> buildingEventQueue)
        {
            this.buildingEventQueue = buildingEventQueue;
        }

        /// <summary>
        /// Each call adds another pair of handlers, so connecting the same source twice would
        /// enqueue every notification twice.
        /// </summary>
        public void ConnectToBuildingEventSource(IBuildingEventSource eventSource)
        {
            eventSource.BuildingsAdded += OnBuildingsAdded;
            eventSource.BuildingsRemoved += OnBuildingsRemoved;
        }

        public void LoadBuildings(System.Collections.Generic.IReadOnlyCollection<Guid> ids)
        {
            buildingEventQueue.Add(new BuildingEvent(ids, BuildingEventType.Add));
        }

        private void OnBuildingsRemoved(object sender, BuildingsRemovedEventArgs e)
        {
            buildingEventQueue.Add(new BuildingEvent(e.RemovedBuildingIds, BuildingEventType.Remove));
        }

        private void OnBuildingsAdded(object sender, BuildingsAddedEventArgs e)
        {
            // ToList fixes the ID set when the notification arrives, so the queued event does not
            // re-run the filter later. An empty list still enqueues an event.
            var ids = e.NewBuildings.Where(b => b.IsVisible).Select(b => b.Id).ToList();
            LoadBuildings(ids);
        }
    }
}

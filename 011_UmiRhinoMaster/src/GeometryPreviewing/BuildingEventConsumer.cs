/*
 * Drains the shared building-event queue on a background task started by the constructor and
 * applies each event to the preview dispatcher. Add events add buildings one ID at a time; every
 * other event type removes its IDs in one batch. A manual-reset gate starts closed, so nothing is
 * applied until StartConsuming opens it. StopConsumingAndFlushQueue closes the gate and discards
 * the events that are queued.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class BuildingEventConsumer : IDisposable
    {
        private readonly PreviewConduitDispatcher conduitDispatcher;
        private readonly BlockingCollection<BuildingEvent> eventQueue;
        private readonly ManualResetEvent isConsuming = new ManualResetEvent(false);

        public BuildingEventConsumer(PreviewConduitDispatcher conduitDispatcher,
            BlockingCollection<BuildingEvent> eventQueue)
        {
            this.conduitDispatcher = conduitDispatcher;
            this.eventQueue = eventQueue;
            Task.Run(ConsumeForever);
        }

        public void Dispose()
        {
            isConsuming.Dispose();
        }

        public void StartConsuming()
        {
            isConsuming.Set();
        }

        public void StopConsumingAndFlushQueue()
        {
            isConsuming.Reset();
            // TryTake returns false as soon as the queue is empty, so this loop discards only what
            // is queued now and never blocks.
            while (eventQueue.TryTake(out _))
            {
            }
        }

        private void ConsumeForever()
        {
            // GetConsumingEnumerable blocks while the queue is empty and ends only if the
            // collection is marked complete for adding.
            foreach (var e in eventQueue.GetConsumingEnumerable())
            {
                // After taking an event, the task waits here until the gate is open, so an event
                // taken while paused is held rather than dropped.
                isConsuming.WaitOne();
                if (e.EventType == BuildingEventType.Add)
                    foreach (var id in e.BuildingIds)
                        conduitDispatcher.AddBuilding(id);
                else
                    conduitDispatcher.RemoveBuildings(e.BuildingIds);
            }
        }
    }
}

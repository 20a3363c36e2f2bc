/*
 * Rebuilds every preview from scratch. It pauses the consumer and flushes pending events, clears
 * both conduits, and queues one Add event with the IDs of all visible buildings. Finally it
 * reopens the consumer gate.
 */
using System.Linq;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class PreviewRefresher
    {
        private readonly BuildingStore buildings;

        private readonly BuildingEventConsumer consumer;
        private readonly PreviewConduitDispatcher dispatcher;
        private readonly BuildingEventProducer listener;

        public PreviewRefresher(BuildingStore buildings, BuildingEventConsumer consumer,
            PreviewConduitDispatcher dispatcher, BuildingEventProducer listener)
        {
            this.buildings = buildings;
            this.consumer = consumer;
            this.dispatcher = dispatcher;
            this.listener = listener;
        }

        public void RefreshAllPreviews()
        {
            // Stopping and flushing first keeps queued events from before the clear from being
            // applied to the fresh state.
            consumer.StopConsumingAndFlushQueue();
            dispatcher.RemoveAllBuildings();
            listener.LoadBuildings(buildings.Visible.Select(b => b.Id).ToList());
            // The consumer starts paused, so this is what lets the queued Add event be processed.
            consumer.StartConsuming();
        }
    }
}

/*
 * Keeps the current UMI buildings in a concurrent dictionary keyed by building Id, answers queries
 * over all, visible, given or selected buildings, and raises events after buildings are added or
 * one is removed. Adding a building whose Id is already stored replaces the entry. Clear empties
 * the store without raising any event.
 */
using Rhino;
using Rhino.DocObjects;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices.Buildings
{
    public class BuildingsAddedEventArgs : EventArgs
    {
        internal BuildingsAddedEventArgs(IEnumerable<IUmiBuilding> newBuildings) {
            // Materializes the sequence into an array so handlers see a fixed list even if the
            // source changes later.
            NewBuildings = newBuildings.ToArray();
        }

        public IReadOnlyCollection<IUmiBuilding> NewBuildings { get; }
    }

    public class BuildingsRemovedEventArgs : EventArgs
    {
        internal BuildingsRemovedEventArgs(IEnumerable<Guid> ids) {
            RemovedBuildingIds = ids.ToArray();
        }

        public IReadOnlyCollection<Guid> RemovedBuildingIds { get; }
    }

    public class BuildingStore : IBuildingEventSource
    {
        private readonly ConcurrentDictionary<Guid, IUmiBuilding> buildings = new ConcurrentDictionary<Guid, IUmiBuilding>();

        /// <summary>
        /// Raised when new UMI buildings are added to the store
        /// </summary>
        public event EventHandler<BuildingsAddedEventArgs> BuildingsAdded;

        /// <summary>
        /// Raised when UMI buildings are removed from the store
        /// </summary>
        public event EventHandler<BuildingsRemovedEventArgs> BuildingsRemoved;

        internal BuildingStore() { }

        internal BuildingStore(IEnumerable<IUmiBuilding> buildings) {
            // ToDictionary throws on a duplicate Id, so the input must hold each building once.
            this.buildings = new ConcurrentDictionary<Guid, IUmiBuilding>(buildings.ToDictionary(b => b.Id));
        }

        public IEnumerable<IUmiBuilding> All => buildings.Values;

        public IEnumerable<IUmiBuilding> Visible => buildings.Values.Where(b => b.IsVisible);

        public IEnumerable<IUmiBuilding> ForObjects(IEnumerable<RhinoObject> objs, bool visible = true) {
            return ForObjects(objs.Select(o => o.Id), visible);
        }

        /// <summary>
        /// Ids with no stored building, or hidden buildings when visible is true, are left out; an
        /// id given twice yields its building twice.
        /// </summary>
        public IEnumerable<IUmiBuilding> ForObjects(IEnumerable<Guid> objectIds, bool visible = true) {
            // Results follow the store's order, not the order of the ids.
            return (visible ? Visible : All).Join(objectIds, b => b.Id, id => id, (b, id) => b);
        }

        public IEnumerable<IUmiBuilding> Selected(RhinoDoc doc) {
            return doc.GetSelectedBuildings(Visible);
        }

        /// <summary>
        /// Gets the building corresponding to a Rhino object with a given guid
        /// </summary>
        public IUmiBuilding TryGet(Guid id) {
            return buildings.TryGetValue(id, out IUmiBuilding building) ? building : null;
        }

        internal void AddBuildings(ICollection<IUmiBuilding> newBuildings) {
            foreach (IUmiBuilding building in newBuildings) {
                // Indexer assignment overwrites any entry with the same Id, so re-adding a rebuilt
                // building replaces the old one.
                buildings[building.Id] = building;
            }

            // Raised once per batch, even when the collection is empty.
            BuildingsAdded?.Invoke(this, new BuildingsAddedEventArgs(newBuildings));
        }

        internal void Clear() {
            buildings.Clear();
        }

        internal void DeleteBuilding(Guid id) {
            // The removed event fires only if the id was actually stored.
            if (buildings.TryRemove(id, out _)) {
                BuildingsRemoved?.Invoke(this, new BuildingsRemovedEventArgs(new[] { id }));
            }
        }
    }
}

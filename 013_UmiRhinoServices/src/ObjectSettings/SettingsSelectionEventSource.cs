/*
 * Turns Rhino selection changes into events that carry settings objects of one type, limited to
 * visible buildings. It attaches on ProjectOpened by taking the project's settings cache and
 * building store and, when connectToRhino is set, subscribing to Rhino's selection events; it
 * detaches on ProjectClosed. selectedObjectIds records every selected id, building or not, so a
 * building added to the store while already selected still raises SelectionAdded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Umi.Core;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoServices.ObjectSettings
{
    class SettingsSelectionEventSource<TSettings> : ISettingsSelectionEventSource<TSettings>
        where TSettings : SettingsObject, new()
    {
        /// <summary>
        /// Raw ids from Rhino, including non-building objects and hidden buildings, not only those
        /// that events were raised for.
        /// </summary>
        private readonly HashSet<Guid> selectedObjectIds = new HashSet<Guid>();

        public event EventHandler<IEnumerable<TSettings>> SelectionAdded;
        public event EventHandler SelectionCleared;
        public event EventHandler<IEnumerable<Guid>> SelectionRemoved;

        private readonly bool connectToRhino;
        private BuildingStore buildings;
        private IMutableObjectSettingsCache<TSettings> cache;

        public SettingsSelectionEventSource(UmiEventSource eventSource, bool connectToRhino)
        {
            this.connectToRhino = connectToRhino;
            eventSource.ProjectClosed += OnProjectClosed;
            eventSource.ProjectOpened += OnProjectOpened;
        }

        /// <summary>
        /// For testing, external usage not recommended.
        /// </summary>
        internal void OnRhinoDeselectAllObjects()
        {
            // With no project open, this returns early and the recorded selection is left as it
            // is.
            if (buildings == null)
            {
                return;
            }
            // SelectionCleared fires only if a visible building was in the recorded selection, but
            // the record is cleared either way.
            var removedIds = buildings.Visible
                .Select(b => b.Id)
                .Intersect(selectedObjectIds);
            if (removedIds.Any())
            {
                SelectionCleared?.Invoke(this, EventArgs.Empty);
            }
            selectedObjectIds.Clear();
        }

        /// <summary>
        /// For testing, external usage not recommended.
        /// </summary>
        /// <param name="objectIds">the objects to deselect</param>
        internal void OnRhinoDeselectObjects(IEnumerable<Guid> objectIds)
        {
            if (buildings == null)
            {
                return;
            }
            var validOjects = buildings.Visible.Select(b => b.Id);
            // ToArray evaluates the intersection once, so the event gets a fixed list. Example:
            // deselecting {A, X} where only A is a visible building raises SelectionRemoved with
            // [A], yet both are dropped from the record.
            var removedIds = objectIds.Intersect(validOjects).ToArray();
            if (removedIds.Any())
            {
                SelectionRemoved?.Invoke(this, removedIds);
            }
            selectedObjectIds.ExceptWith(objectIds);
        }

        /// <summary>
        /// For testing, external usage not recommended.
        /// </summary>
        /// <param name="objectIds">the objects to select</param>
        internal void OnRhinoSelectObjects(IEnumerable<Guid> objectIds)
        {
            if (buildings == null || cache == null)
            {
                return;
            }
            var validObjects = buildings.Visible.Select(b => b.Id);
            // Settings are created for selected visible buildings that have none, so listeners
            // never receive null settings.
            var newObjects = objectIds.Intersect(validObjects).Select(cache.GetOrCreate).ToArray();
            if (newObjects.Any())
            {
                SelectionAdded?.Invoke(this, newObjects);
            }
            selectedObjectIds.UnionWith(objectIds);
        }

        private void OnBuildingsAdded(object sender, BuildingsAddedEventArgs e)
        {
            if (cache == null)
            {
                return;
            }
            // Added buildings that were already in the recorded selection raise SelectionAdded
            // here; unlike the Rhino path, visibility is not checked.
            var newObjects = e.NewBuildings.Select(b => b.Id)
                .Intersect(selectedObjectIds)
                .Select(cache.GetOrCreate)
                .ToArray();
            if (newObjects.Any())
            {
                SelectionAdded?.Invoke(this, newObjects);
            }
        }

        private void OnProjectClosed(object sender, EventArgs e)
        {
            // Removes the same method groups OnProjectOpened added; without this, reopening a
            // project would deliver each Rhino event twice.
            if (connectToRhino)
            {
                Rhino.RhinoDoc.DeselectAllObjects -= OnRhinoDeselectAllObjects;
                Rhino.RhinoDoc.DeselectObjects -= OnRhinoDeselectObjects;
                Rhino.RhinoDoc.SelectObjects -= OnRhinoSelectObjects;
            }
            if (buildings != null)
            {
                buildings.BuildingsAdded -= OnBuildingsAdded;
            }
            // Clearing both sends every handler down its early-return path until the next project
            // opens.
            buildings = null;
            cache = null;
        }

        private void OnProjectOpened(object sender, Context.UmiContext e)
        {
            cache = e.GetSettings<TSettings>();
            buildings = e.Buildings;
            buildings.BuildingsAdded += OnBuildingsAdded;
            if (connectToRhino)
            {
                Rhino.RhinoDoc.SelectObjects += OnRhinoSelectObjects;
                Rhino.RhinoDoc.DeselectObjects += OnRhinoDeselectObjects;
                Rhino.RhinoDoc.DeselectAllObjects += OnRhinoDeselectAllObjects;
            }
        }

        /// <summary>
        /// These overloads adapt Rhino's event signatures to the id-based methods above, which
        /// tests can call directly.
        /// </summary>
        private void OnRhinoDeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs e)
            => OnRhinoDeselectAllObjects();

        private void OnRhinoDeselectObjects(object sender, RhinoObjectSelectionEventArgs e)
            => OnRhinoDeselectObjects(
                e.RhinoObjects.Select(o => o.Id));

        private void OnRhinoSelectObjects(object sender, RhinoObjectSelectionEventArgs e)
            => OnRhinoSelectObjects(
                e.RhinoObjects.Select(o => o.Id));
    }
}

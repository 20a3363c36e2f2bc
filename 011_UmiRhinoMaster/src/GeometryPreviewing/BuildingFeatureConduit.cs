/*
 * A Rhino display conduit that keeps a collection of drawable previews for each building ID and
 * draws all of them after the viewport's objects. Previews can be set or removed from any thread
 * through a concurrent dictionary. A lock shared by drawing and removal stops a preview from being
 * disposed while it is being drawn.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Display;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class BuildingFeatureConduit : DisplayConduit
    {
        private readonly ConcurrentDictionary<Guid, IReadOnlyCollection<IPreview>> featuresByBuildingId =
            new ConcurrentDictionary<Guid, IReadOnlyCollection<IPreview>>();

        private readonly object drawLock = new object();

        private IEnumerable<IPreview> AllPreviews =>
            featuresByBuildingId.Values.SelectMany(x => x);

        public void SetBuildingFeatures(Guid id, IReadOnlyCollection<IPreview> previews)
        {
            featuresByBuildingId[id] = previews;
        }

        public void ClearAll()
        {
            featuresByBuildingId.Clear();
        }

        public bool RemoveBuildingFeatures(IEnumerable<Guid> ids)
        {
            var isAnythingRemoved = false;
            foreach (var id in ids)
            {
                // An ID with no stored previews is skipped and does not count as a removal.
                if (!featuresByBuildingId.TryRemove(id, out var removedFeatures))
                    continue;
                // The entry is already out of the dictionary, so later draws cannot see it.
                // Disposing under the draw lock waits for any draw in progress that may still hold
                // these previews.
                lock (drawLock)
                {
                    foreach (var f in removedFeatures)
                        f.Dispose();
                }
                isAnythingRemoved = true;
            }

            // True if at least one ID had previews; the dispatcher uses this to decide whether to
            // redraw.
            return isAnythingRemoved;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            base.PostDrawObjects(e);
            lock (drawLock)
            {
                foreach (var feature in AllPreviews)
                    feature.Draw(e);
            }
        }
    }
}

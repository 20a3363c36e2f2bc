/*
 * Turns building IDs into previews in two display conduits, one for floor lines and one for
 * windows, and redraws Rhino's active view when they change. The consumer calls AddBuilding and
 * RemoveBuildings from its background task, and the refresher calls RemoveAllBuildings. Each
 * addition reads the building from the store and builds temporary generation info. It then fills
 * whichever conduits the two flags switch on. Redraws are marshalled to the main application
 * window because these calls arrive off that thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects.Custom;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class PreviewConduitDispatcher
    {
        private readonly BuildingStore buildingStore;
        private readonly BuildingFeatureConduit floorLineConduit;
        private readonly FloorLinePreviewFactory floorLineFactory;
        private readonly IRhinoFacade rhino;
        private readonly BuildingFeatureConduit windowConduit;
        private readonly WindowPreviewFactory windowFactory;

        public PreviewConduitDispatcher(Color previewColor, BuildingStore buildingStore, IRhinoFacade rhino)
        {
            this.rhino = rhino;
            this.buildingStore = buildingStore;

            // Both conduits are enabled here, so they draw as soon as they hold previews.
            floorLineConduit = new BuildingFeatureConduit {Enabled = true};
            floorLineFactory = new FloorLinePreviewFactory {Color = previewColor};
            windowConduit = new BuildingFeatureConduit {Enabled = true};
            windowFactory = new WindowPreviewFactory(previewColor);
        }

        /// <summary>
        /// The flags are read on each AddBuilding call. Changing them neither rebuilds nor clears
        /// previews that are already stored.
        /// </summary>
        public bool IsFloorLinePreviewingEnabled { get; set; }
        public bool IsWindowPreviewingEnabled { get; set; }

        public void AddBuilding(Guid id)
        {
            // With both previews off, nothing is built and no redraw happens.
            if (IsFloorLinePreviewingEnabled == false && IsWindowPreviewingEnabled == false)
                return;

            var building = buildingStore.TryGet(id);
            if (building is null)
                return;

            // Disposing the info disposes its Brep when this method ends. That is why the factory
            // output is materialized with ToList before then.
            using var info = new PreviewGenerationInfo(building);

            // A null Brep means the building gets no previews and causes no redraw.
            if (info.Geometry is null)
                return;

            if (IsFloorLinePreviewingEnabled)
            {
                // SetBuildingFeatures replaces this building's entry, so adding the same ID again
                // does not duplicate its previews.
                var floorLines = floorLineFactory.CreatePreviews(info).ToList();
                floorLineConduit.SetBuildingFeatures(id, floorLines);
            }

            if (IsWindowPreviewingEnabled)
            {
                var windows = windowFactory.CreatePreviews(info)
                    .ToList();
                windowConduit.SetBuildingFeatures(id, windows);
            }

            RedrawActiveViewOnCorrectThread();
        }

        public void RemoveAllBuildings()
        {
            floorLineConduit.ClearAll();
            windowConduit.ClearAll();
            RedrawActiveViewOnCorrectThread();
        }

        public void RemoveBuildings(IReadOnlyCollection<Guid> ids)
        {
            // Both results are stored before the check, so the second conduit's removal is never
            // skipped by short-circuiting.
            var isRemoved1 = floorLineConduit.RemoveBuildingFeatures(ids);
            var isRemoved2 = windowConduit.RemoveBuildingFeatures(ids);
            if (isRemoved1 || isRemoved2)
                RedrawActiveViewOnCorrectThread();
        }

        private void RedrawActiveViewOnCorrectThread()
        {
            rhino.InvokeOnMainApplicationWindow(rhino.RedrawActiveView);
        }
    }
}

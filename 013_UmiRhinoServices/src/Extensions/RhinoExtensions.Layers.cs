/*
 * Layer helpers for the umi layer hierarchy. They create the hierarchy, find the Buildings layer
 * by its full path, check and move objects onto it, switch an object's colour between layer and
 * material, and zoom the active view onto one object. Object changes are made on the attributes
 * and then written back to the document with CommitChanges.
 */
using System;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.RhinoServices.Context;

namespace Umi.RhinoServices.Extensions
{
    public static partial class RhinoExtensions
    {
        internal static Layer BuildingsLayer(this RhinoDoc doc) => doc.Layers[doc.BuildingsLayerIx()];
        /// <summary>
        /// Looks the layer up by the full path umi::Buildings; the -1 argument is the value
        /// returned when no such layer exists.
        /// </summary>
        internal static int BuildingsLayerIx(this RhinoDoc doc) => doc.Layers.FindByFullPath("umi::Buildings", -1);

        /// <returns>
        /// <see langword="true"/> if new layers were created, <see langword="false"/> otherwise
        /// </returns>
        internal static bool CreateUmiLayers(this RhinoDoc doc)
        {
            // If the top umi layer exists, found by name alone, the whole hierarchy is taken to
            // exist already and nothing is added.
            if (doc.Layers.FindName(UmiLayers.LayerNames[UmiLayer.Umi]) != null)
            {
                return false;
            }

            // Builds umi with Site and Buildings beneath it, and the eight building-part layers
            // beneath Buildings.
            var umiSuperlayer = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Umi], null, Color.Black);

            _ = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Site], umiSuperlayer, Color.Black);

            var umiSubsuperlayer = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Buildings],  umiSuperlayer, Color.Black);
            _ = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Underground], umiSubsuperlayer, Color.FromArgb(77, 77, 77)); // corresponds to 30% of white
            _ = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Walls], umiSubsuperlayer, Color.Tan);
            _ = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Roof], umiSubsuperlayer, Color.FromArgb(107, 170, 35)); // a shade of green
            _ = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Window], umiSubsuperlayer, Color.Goldenrod);
            _ = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Shading], umiSubsuperlayer, Color.DarkRed);
            _ = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Zones], umiSubsuperlayer, Color.DeepSkyBlue);
            _ = doc.CreateLayer(UmiLayers.LayerNames[UmiLayer.Ceiling], umiSubsuperlayer, Color.DarkCyan);

            return true;
        }

        internal static bool IsOnUmiBuildingsLayer(this RhinoObject obj, bool superlayerOnly = false)
        {
            var buildingsLayer = obj.Document.BuildingsLayer();

            // With superlayerOnly, only the Buildings layer itself counts. Otherwise any layer
            // below it counts too, including hidden ones, because ignoreHidden is false.
            return superlayerOnly
                ? buildingsLayer.Index == obj.Attributes.LayerIndex
                : buildingsLayer.LayerTree(ignoreHidden: false)
                       .Select(layer => layer.Index)
                       .Contains(obj.Attributes.LayerIndex);
        }

        /// <returns>
        /// <see langword="true"/> if the object is moved, <see langword="false"/>
        /// if the object is already on the Buildings superlayer
        /// </returns>
        internal static bool MoveToBuildingsSuperlayer(this RhinoObject obj)
        {
            // Only the superlayer is checked, so an object on a sublayer such as Walls is still
            // moved up to Buildings.
            if (obj.IsOnUmiBuildingsLayer(superlayerOnly: true))
            {
                return false;
            }

            obj.Attributes.LayerIndex = obj.Document.BuildingsLayerIx();

            obj.CommitChanges();

            return true;
        }

        internal static void SetColorFromLayer(this RhinoObject obj)
        {
            obj.Attributes.ColorSource = ObjectColorSource.ColorFromLayer;
            obj.Attributes.MaterialIndex = -1; // material assignment independent of the "ColorFromX" source
            obj.CommitChanges();
        }

        internal static void SetColorFromMaterial(this RhinoObject obj, int materialIndex)
        {
            obj.Attributes.ColorSource = ObjectColorSource.ColorFromMaterial;
            // The material is taken from the object rather than its layer, so materialIndex takes
            // effect.
            obj.Attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
            obj.Attributes.MaterialIndex = materialIndex;
            obj.CommitChanges();
        }

        internal static void ZoomToObject(this RhinoDoc doc, Guid id, double padding = .05)
        {
            var obj = doc.Objects.Find(id);
            var view = doc.Views.ActiveView;

            // Does nothing for an unknown id or when no view is active.
            if (obj is null || view is null) return;

            var bBox = obj.Geometry.GetBoundingBox(false);

            // pad all sides of the bounding box
            var xPadding = (bBox.Max.X - bBox.Min.X) * padding;
            var yPadding = (bBox.Max.Y - bBox.Min.Y) * padding;
            var zPadding = (bBox.Max.Z - bBox.Min.Z) * padding;
            // Each padding is a fraction of that axis's extent, and Inflate applies it to both
            // ends. For example, a 10-unit-wide box with padding .05 grows by 0.5 per side, to 11.
            bBox.Inflate(xPadding, yPadding, zPadding);

            view.ActiveViewport.ZoomBoundingBox(bBox);
            view.Redraw();
        }
    }
}

/*
 * Geometry and document helpers for umi buildings. They turn curves, surfaces and extrusions into
 * breps for footprint tests against a boundary curve, create or reuse layers, walk layer trees,
 * and map umi buildings to Rhino objects by matching building Id to object Id. The footprint tests
 * flatten the boundary curve into a planar surface with AsGroundObjectSurfaces, then intersect
 * that surface with the other geometry as a brep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Display;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Extensions
{
    public static partial class RhinoExtensions
    {
        public static bool Touches(this GeometryBase geom, Curve boundaryCurve, double tolerance)
        {
            // Extrusions are tested as solids; any other geometry must reduce to a planar or
            // single-surface brep. A null from AsGroundObjectSurfaces throws
            // InvalidOperationException, and only the first resulting brep is used.
            var geomBrep = geom is Extrusion geomExt
                ? AsSolidBrep(geomExt)
                : (geom.AsGroundObjectSurfaces(tolerance) ?? throw new InvalidOperationException()).First();

            var boundarySrf = (boundaryCurve.AsGroundObjectSurfaces(tolerance) ?? throw new InvalidOperationException()).First();
            Intersection.BrepBrep(boundarySrf, geomBrep, tolerance, out var curves, out var pts);

            // Any contact counts, including a single touching point.
            return pts.Any() || curves.Any();
        }

        public static bool Intersects(this GeometryBase self, Curve other, double tolerance)
        {
            var selfBrep = self is Extrusion selfExt
                ? AsSolidBrep(selfExt)
                : (self.AsGroundObjectSurfaces(tolerance) ?? throw new InvalidOperationException()).First();

            var otherSrf = (other.AsGroundObjectSurfaces(tolerance) ?? throw new InvalidOperationException()).First();
            Intersection.BrepBrep(otherSrf, selfBrep, tolerance, out var curves, out _);
            // Unlike Touches, only a closed intersection curve counts, so open curves and isolated
            // points yield false.
            return curves.Any(c => c.IsClosed);
        }

        public static IEnumerable<Brep> AsGroundObjectSurfaces(this GeometryBase geom, double eps)
        {
            switch (geom)
            {
                case Curve curve:
                    // CreatePlanarBreps can return more than one brep for one curve, and the
                    // callers here use only the first.
                    return Brep.CreatePlanarBreps(curve, eps);
                case Brep brep:
                    // Only a single-surface brep converts; a polysurface gives null, as does any
                    // geometry that is neither curve nor brep.
                    return brep switch
                    {
                        _ when brep.Surfaces.Count == 1 => Enumerable.Repeat(Brep.CreateFromSurface(brep.Surfaces.First()), 1),
                        _ => null
                    };
            }

            return null;
        }

        /// <summary>
        /// Extrusions become breps through ToBrep. Breps that fail IsSolidBrep, and every other
        /// type, give null.
        /// </summary>
        public static Brep AsSolidBrep(this GeometryBase geom) =>
            geom switch
            {
                _ when !geom.IsSolidBrep() => null,
                Extrusion ext => ext.ToBrep(),
                Brep brep => brep,
                _ => null
            };

        public static Layer CreateLayer(this RhinoDoc d, string name, Layer parent, Color color, bool retrieveExisting = false)
        {
            // Matches a layer that is not deleted, by case-insensitive name, under the same
            // parent; Guid.Empty stands for top level.
            var existingLayer = d.Layers.FirstOrDefault(l => !l.IsDeleted
                && string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase)
                && l.ParentLayerId == (parent == null ? Guid.Empty : parent.Id));

            if (existingLayer != null)
            {
                var existingLayerParentId = existingLayer.ParentLayerId;

                if (parent == null && existingLayerParentId == Guid.Empty
                 || parent != null && parent.Id == existingLayerParentId)
                {
                    // An existing match is returned only when retrieveExisting is set; otherwise
                    // null means nothing was created.
                    if (retrieveExisting)
                    {
                        return existingLayer;
                    }

                    return null;
                }
            }

            var newLayer = new Layer()
            {
                Name = name,
                Id = Guid.NewGuid(),
                ParentLayerId = parent == null ? Guid.Empty : parent.Id,
                Color = color
            };

            var layerId = d.Layers.Add(newLayer);

            // Layers.Add returns a negative index on failure, which maps to null.
            return layerId < 0 ? null : d.Layers[layerId];
        }

        /// <summary>
        /// The join keeps the order of buildings and drops any building that has no document object
        /// with the same Id.
        /// </summary>
        public static IEnumerable<RhinoObject> GetBuildingObjects(this RhinoDoc doc, IEnumerable<IUmiBuilding> buildings) => buildings.Join(doc.Objects, b => b.Id, o => o.Id, (b, o) => o);

        public static RhinoObject GetObjectByName(this RhinoDoc doc, String name) => doc.GetObjectsByName(name).FirstOrDefault();

        public static IEnumerable<RhinoObject> GetObjectsByName(this RhinoDoc doc, String name)
        {
            var settings = new ObjectEnumeratorSettings() { NameFilter = name };
            return doc.Objects.GetObjectList(settings);
        }
        public static IEnumerable<RhinoObject> GetSelectedBuildingObjects(this RhinoDoc doc, IEnumerable<IUmiBuilding> buildings) => buildings.Join(doc.Objects.GetSelectedObjects(false, false), b => b.Id, o => o.Id, (b, o) => o); // ignore lights, grips

        /// <summary>
        /// Same join, but returns the buildings whose Id matches a selected object, rather than the
        /// objects themselves.
        /// </summary>
        public static IEnumerable<IUmiBuilding> GetSelectedBuildings(this RhinoDoc doc, IEnumerable<IUmiBuilding> buildings) => buildings.Join(doc.Objects.GetSelectedObjects(false, false), o => o.Id, o => o.Id, (o, _) => o); // ignore lights, grips

        /// <summary>
        /// Post-order walk: every descendant comes before its ancestor, and the root comes last.
        /// With ignoreHidden, a hidden layer removes itself and its whole subtree.
        /// </summary>
        public static IEnumerable<Layer> GetSelfAndDescendents(this Layer parent, bool ignoreHidden = true) =>
            ignoreHidden && !parent.IsVisible
                ? Enumerable.Empty<Layer>()
                : (parent.GetChildren() ?? Enumerable.Empty<Layer>())
                  .SelectMany(child => child.GetSelfAndDescendents(ignoreHidden))
                  .Concat(Enumerable.Repeat(parent, 1));

        /// <summary>
        /// A negative index, as FindByFullPath returns here for a missing path, yields no objects.
        /// </summary>
        public static IEnumerable<RhinoObject> LayerTreeObjects(this RhinoDoc doc, int rootLayerIndex, bool ignoreHidden = true) => rootLayerIndex switch
        {
            >= 0 => doc.Layers[rootLayerIndex].LayerTree(ignoreHidden).SelectMany(doc.Objects.FindByLayer),
            _ => Enumerable.Empty<RhinoObject>()
        };

        public static IEnumerable<RhinoObject> LayerTreeObjects(this RhinoDoc doc, string rootLayerPath, bool ignoreHidden = true) => doc.LayerTreeObjects(doc.Layers.FindByFullPath(rootLayerPath, -1), ignoreHidden);

        /// <summary>
        /// Same traversal as GetSelfAndDescendents; for example, root R with child C and grandchild
        /// G yields G, C, R.
        /// </summary>
        public static IEnumerable<Layer> LayerTree(this Layer root, bool ignoreHidden = true) => ignoreHidden && !root.IsVisible
                                                                                                  ? Enumerable.Empty<Layer>()
                                                                                                  : (root.GetChildren() ?? Enumerable.Empty<Layer>())
                                                                                                    .SelectMany(child => child.LayerTree(ignoreHidden))
                                                                                                    .Concat(Enumerable.Repeat(root, 1));

        public static double Height(this GeometryBase geom)
        {
            // Measures the vertical extent of the accurate bounding box, so a box from z 2 to z 12
            // has height 10.
            var bBox = geom.GetBoundingBox(true);
            return bBox.Max.Z - bBox.Min.Z;
        }

        public static bool IsOnVisibleLayer(this RhinoObject obj) => obj.Document.Layers[obj.Attributes.LayerIndex].IsVisible;

        public static bool IsSolidBrep(this GeometryBase geom) => geom switch
        {
            _ when geom is Extrusion => true,
            Brep brep when brep.IsSolid && !brep.IsSurface && brep.Surfaces.Count > 1 => true,
            _ => false
        };

        public static IEnumerable<RhinoObject> RhinoObjects(this IEnumerable<IUmiBuilding> buildings, RhinoDoc doc) => doc.GetBuildingObjects(buildings);

        public static void SetSelectionTo(this RhinoDoc doc, IEnumerable<IUmiBuilding> buildings)
        {
            var objects = doc.GetBuildingObjects(buildings);

            // Clearing first makes the selection exactly the given buildings' objects rather than
            // adding them to the current selection.
            doc.Objects.UnselectAll();

            doc.Objects.Select(objects.Select(o => o.Id));
        }

        /// <summary>
        /// Null when there is no layer with the full path umi.
        /// </summary>
        public static Layer TryGetUmiSuperlayer(this RhinoDoc doc) => doc.Layers.FindByFullPath("umi", -1) is var ix && ix >= 0 ? doc.Layers[ix] : null;

        public static GeographyContext UmiSite(this RhinoDoc doc) => new(doc);

        /// <summary>
        /// A null brep gives null rather than throwing.
        /// </summary>
        public static double? Volume(this Brep brep) => brep switch
        {
            null => null,
            not null => VolumeMassProperties.Compute(brep).Volume
        };
    }
}

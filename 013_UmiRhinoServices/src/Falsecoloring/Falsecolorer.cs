/*
 * Recolours the document objects that belong to the given buildings. Each building is paired with
 * the document object that has the same Id, and its colour is computed and turned into a material
 * index. That material is then applied to the object, and the active view is redrawn once at the
 * end. MaterialMap keeps one material per distinct colour, so repeated colours reuse a material
 * instead of adding new ones.
 */
using Rhino.DocObjects;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoServices.Falsecoloring
{
    internal class Falsecolorer : IFalsecolorer
    {
        private readonly Rhino.RhinoDoc document;
        private readonly MaterialMap materialMap;
        private readonly IRhinoFacade rhino;

        public Falsecolorer(IRhinoFacade rhino, Rhino.RhinoDoc document)
        {
            this.document = document;
            this.rhino = rhino;
            this.materialMap = new(rhino);
        }

        public void FalsecolorActiveDoc(
            IEnumerable<IUmiBuilding> buildings,
            Func<IUmiBuilding, System.Drawing.Color?> getColor)
        {
            // This is an inner join: buildings with no matching object are skipped, and getColor
            // runs only for matched ones.
            var highlighted = from b in buildings
                              join o in document.Objects on b.Id equals o.Id
                              select (Object: o, Color: getColor(b));

            foreach (var (o, color) in highlighted)
            {
                // A null colour falls back to white, so every matched object gets a material.
                var materialIndex = materialMap.GetMaterialIndexForActiveDoc(color ?? System.Drawing.Color.White);
                o.SetColorFromMaterial(materialIndex);
            }

            rhino.RedrawActiveView();
        }
    }

    internal class MaterialMap
    {
        private readonly IRhinoFacade rhino;
        private readonly Dictionary<System.Drawing.Color, int> indexCache = new();

        public MaterialMap(IRhinoFacade rhino)
        {
            this.rhino = rhino;
        }

        public int GetMaterialIndexForActiveDoc(System.Drawing.Color color)
        {
            if (indexCache.TryGetValue(color, out var materialIndex)) return materialIndex;

            var name = $"UMI falsecolor material for {color}";
            // On a cache miss exactly one material is added and its index stored. As a result,
            // each distinct colour adds at most one material per MaterialMap. Color equality also
            // compares named-colour state, so Color.White and an ARGB white are cached separately.
            return indexCache[color] = rhino.AddMaterial(rhino.ActiveDoc, name, color, reference: true);
        }
    }
}

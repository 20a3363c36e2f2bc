/*
 * Reads and writes the foodprint in the context, falling back to a default when loading returns
 * null. Scene merges the visible buildings, minus the given ones, and the shading breps into one
 * mesh for use as shading.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.Bia.Extensions
{
    public static class UmiContextExtensions
    {
        public static Foodprint LoadFoodprint(this UmiContext context) => Foodprint.LoadFrom(context) ?? Foodprint.Default;

        public static Mesh Scene(this UmiContext context, IEnumerable<Brep> shading, params IUmiBuilding[] exceptBuildings)
        {
            // The meshing parameters are disposed when the method returns, after every brep has
            // been meshed.
            using var meshingParameters = new MeshingParameters()
            {
                SimplePlanes = true,
                MaximumEdgeLength = 0,
                MinimumEdgeLength = 0,
            };
            // Excluded buildings are left out so they do not shade themselves.
            var breps = context.Buildings.Visible
                        .Except(exceptBuildings)
                        .Where(b => b.Geometry.HasBrepForm)
                        .Select(b => Brep.TryConvertBrep(b.Geometry))
                        .Where(brep => brep != null)
                        .Concat(shading!);

            var meshes = new Mesh();

            foreach (var brep in breps)
                meshes.Append(Mesh.CreateFromBrep(brep, meshingParameters));

            return meshes;
        }

        public static void StoreFoodprint(this UmiContext context, Foodprint foodprint)
        {
            // The foodprint is stored as JSON text in an auxiliary file of the context.
            context.AuxiliaryFiles.StoreText("foodprint.fpr", foodprint.ToJson());
        }
    }
}

/*
 * Builds a "Mobility amenities" layer under the document's existing "umi" root layer, then adds
 * one child layer for each non-park layer name in the project's amenities profile. If the root is
 * missing or the parent layer cannot be made, it writes a message to the command line and returns
 * Failure before touching the profile.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.Runtime.InteropServices;
using Umi.Mobility.Amenities;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.Mobility.RhinoCommands
{
    [Guid("5FB8FC03-2A8D-4A93-AE1B-5EBCDFE13767")]
    public class CreateAmenityLayers : UmiCommand
    {
        private const string profileFilename = "amenities-profile.uap";

        public CreateAmenityLayers()
        {
            // Each construction overwrites the static Instance, so it always refers to the most
            // recently constructed command object.
            Instance = this;
        }

        public static CreateAmenityLayers Instance { get; private set; }

        public override string EnglishName => "UmiCreateAmenityLayers";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            var root = doc.Layers.FindName("umi");
            if (root == null) {
                RhinoApp.WriteLine("UMI mobility error: Could not create amenity layers. Try running UmiCreateLayers first.");
                return Result.Failure;
            }

            var parent = doc.CreateLayer(
                "Mobility amenities", root, System.Drawing.Color.Black, true);
            if (parent is null) {
                RhinoApp.WriteLine("UMI mobility error: Could not create the amenity layer for an unknown reason.");
                return Result.Failure;
            }

            var profile = context.ModuleProjectSettings
                .Get<AmenitiesProfile>();
            // An empty NonParkLayerNames list leaves only the parent layer and still returns
            // Success.
            foreach (var layer in profile.NonParkLayerNames)
            {
                doc.CreateLayer(layer, parent, System.Drawing.Color.Black, false);
            }
            return Result.Success;
        }
    }
}

using Rhino;
using Rhino.DocObjects;
using System.Collections.Generic;

namespace Umi.RhinoServices
{
    /// <summary>
    /// Static, canonical locations of UMI layers in the Rhino document.
    /// This class contains constants that can be used to locate layers in an UMI model.
    /// </summary>
    /// <example>
    /// <code>
    /// RhinoDoc doc = ...;
    /// var boundaryContext = doc.Layers.FindByFullPath(UmiLayers.LayerPaths.ThermalBoundaries, -1);
    /// </code>
    /// </example>
    public static class UmiLayers
    {
        /// <summary>
        /// Leaf names of the layers; these must agree with the paths in LayerPaths.
        /// </summary>
        internal static readonly Dictionary<UmiLayer, string> LayerNames =
            new()
            {
                { UmiLayer.Umi, "umi" },
                { UmiLayer.Buildings, "Buildings" },
                { UmiLayer.Context, "Context" },
                { UmiLayer.SiteBoundary, "Site boundary" },
                { UmiLayer.Streets, "Streets" },
                { UmiLayer.Parks, "Parks" },
                { UmiLayer.ThermalBoundaries, "Boundary objects" },
                { UmiLayer.Shading, "Shading" },
                { UmiLayer.Trees, "Trees" },
                { UmiLayer.WaterBodies, "Water bodies" },
                { UmiLayer.IrrigatedLand, "Irrigated land" },
                { UmiLayer.Site, "Site" },
                { UmiLayer.Underground, "Underground" },
                { UmiLayer.Walls, "Walls" },
                { UmiLayer.Roof, "Roof" },
                { UmiLayer.Window, "Window" },
                { UmiLayer.Zones, "Zones" },
                { UmiLayer.Ceiling, "Ceiling" },
            };

        /// <summary>
        /// Locations of UMI layers in the Rhino document.
        /// </summary>
        /// <remarks>
        /// The values of these constants depend on the actual names of the UMI layers.
        /// They are written in a single place here in case we need to change them in the future.
        /// </remarks>
        public static class LayerPaths
        {
            /// <summary>
            /// The globally-used path to the Buildings layer.
            /// </summary>
            public const string Buildings = "umi::Buildings";

            /// <summary>
            /// The globally-used path to the Context's site boundary layer.
            /// </summary>
            /// <remarks>
            /// Path format is "<c>umi::Context::Site boundary</c>"
            /// </remarks>
            public const string SiteBoundary = "umi::Context::Site boundary";

            /// <summary>
            /// The globally-used path to the Context's streets layer.
            /// </summary>
            /// <remarks>
            /// Path format is "<c>umi::Context::Streets</c>"
            /// </remarks>
            public const string Streets = "umi::Context::Streets";

            /// <summary>
            /// The globally-used path to the Context's parks layer.
            /// </summary>
            /// <remarks>
            /// Path format is "<c>umi::Context::Parks</c>"
            /// </remarks>
            public const string Parks = "umi::Context::Parks";

            /// <summary>
            /// The globally-used path to the Context's thermal boundaries layer.
            /// </summary>
            /// <remarks>
            /// Path format is "<c>umi::Context::Boundary objects</c>"
            /// </remarks>
            public const string ThermalBoundaries = "umi::Context::Boundary objects";

            /// <summary>
            /// The globally-used path to the Context's shading layer.
            /// </summary>
            /// <remarks>
            /// Path format is "<c>umi::Context::Shading</c>"
            /// </remarks>
            public const string Shading = "umi::Context::Shading";

            /// <summary>
            /// The globally-used path to the Context's trees layer.
            /// </summary>
            /// <remarks>
            /// Path format is "<c>umi::Context::Trees</c>"
            /// </remarks>
            public const string Trees = "umi::Context::Trees";

            /// <summary>
            /// The globally-used path to the Context's water bodies layer.
            /// </summary>
            /// <remarks>
            /// Path format is "<c>umi::Context::Water bodies</c>"
            /// </remarks>
            public const string WaterBodies = "umi::Context::Water bodies";

            /// <summary>
            /// The globally-used path to the Context's irrigated land layer.
            /// </summary>
            /// <remarks>
            /// Path format is "<c>umi::Context::Irrigated land</c>"
            /// </remarks>
            public const string IrrigatedLand = "umi::Context::Irrigated land";
        }

        /// <summary>
        /// Checks whether the specified Rhino document has a layer named "Ground" under the UMI root
        /// layer, which was eliminated in version 14.7.5.
        /// </summary>
        /// <param name="doc">The document to check.</param>
        /// <returns>Whether this layer exists in the document.</returns>
        public static bool CheckForOldGroundLayer(this RhinoDoc doc)
        {
            // -1 means not found, so any index from 0 up means the layer exists.
            return doc.Layers.FindByFullPath("umi::Context::Ground", -1) >= 0;
        }
    }
}

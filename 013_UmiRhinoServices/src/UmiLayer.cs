/*
 * Identifies layers by flag. Each single layer is a distinct power of two, so layers combine with
 * bitwise OR.
 */
using System;

namespace Umi.RhinoServices
{
    [Flags]
    public enum UmiLayer
    {
        None = 0,

        Buildings = 1,

        Ground = 2,

        Streets = 4,

        Parks = 8,

        Boundaries = 16,

        Shading = 32,

        Trees = 64,

        WaterBodies = 128,

        IrrigatedLand = 256,

        SiteBoundary = 512,

        ThermalBoundaries = 1024,

        Site = 2048,

        Underground = 4096,

        Walls = 8192,

        Roof = 16384,

        Window = 32768,

        Zones = 65536,

        Ceiling = 131072,

        /// <summary>
        /// Covers the eight layers from Ground through IrrigatedLand, value 510. Umi adds
        /// Buildings, giving 511.
        /// </summary>
        Context = Ground | Streets | Parks | Boundaries | Shading | Trees | WaterBodies | IrrigatedLand,

        Umi = Context | Buildings
    }
}

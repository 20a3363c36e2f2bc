/*
 * Wraps a Rhino object as a building, copying its geometry, id and name at construction and
 * deriving quantities on demand. Volume and height are computed once through Lazy fields. Floor
 * count, actual floor-to-floor distance, gross floor area and occupancy are recomputed on each
 * read, each built from the one before. The template constructors chain through a private one that
 * stores the inputs and installs the geometry-based Lazy fields.
 */
using System;
using Basilisk.Core;
using Rhino.DocObjects;
using Rhino.Geometry;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices.Buildings
{
    internal class UmiBuilding : IUmiBuilding
    {
        /// <summary>
        /// Both Lazy fields are first set to return null, then reassigned by the private
        /// constructor; readonly allows this inside constructors.
        /// </summary>
        private readonly Lazy<double?> height;
        /// <summary>
        /// Kept so IsVisible reads the object's current visibility, unlike the values copied once.
        /// </summary>
        private readonly RhinoObject obj;
        private readonly Lazy<double?> volume;

        /// <summary>
        /// Throws on a null object. No sizes or template are set, so every derived quantity reads
        /// as null.
        /// </summary>
        public UmiBuilding(RhinoObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            this.obj = obj;
            Geometry = obj.Geometry;
            Id = obj.Id;
            Name = obj.Name;
            height = new Lazy<double?>(() =>
            {
                return default(double?);
            });
            volume = new Lazy<double?>(() =>
            {
                return default(double?);
            });
        }

        /// <summary>
        /// Keeps only the name and leaves Template null, so OccupantDensity and Occupancy read as
        /// null.
        /// </summary>
        public UmiBuilding(RhinoObject obj,
            string energySimulatorName,
            string templateName,
            double floorToFloorDistance,
            double wwrE,
            double wwrN,
            double wwrRoof,
            double wwrS,
            double wwrW) : this(obj, energySimulatorName, floorToFloorDistance, wwrE, wwrN, wwrRoof, wwrS, wwrW)
        {
            TemplateName = templateName;
        }

        /// <summary>
        /// TemplateName is taken from the template, and a null template throws.
        /// </summary>
        public UmiBuilding(RhinoObject obj,
            string energySimulatorName,
            BuildingTemplate template,
            double floorToFloorDistance,
            double wwrE,
            double wwrN,
            double wwrRoof,
            double wwrS,
            double wwrW) : this(obj, energySimulatorName, floorToFloorDistance, wwrE, wwrN, wwrRoof, wwrS, wwrW)
        {
            Template = template ?? throw new ArgumentNullException(nameof(template));
            TemplateName = template.Name;
        }

        private UmiBuilding(RhinoObject obj,
            string energySimulatorName,
            double floorToFloorDistance,
            double wwrE,
            double wwrN,
            double wwrRoof,
            double wwrS,
            double wwrW) : this(obj)
        {
            EnergySimulatorName = energySimulatorName;
            FloorToFloorDistanceRequested = floorToFloorDistance;
            WindowToWallRatioE = wwrE;
            WindowToWallRatioN = wwrN;
            WindowToWallRatioRoof = wwrRoof;
            WindowToWallRatioS = wwrS;
            WindowToWallRatioW = wwrW;
            // Geometry with no solid Brep gets volume 0, not null, so Volume is never null for
            // buildings built this way.
            volume = new Lazy<double?>(() => Geometry.AsSolidBrep()?.Volume() ?? default(double));
            // Reading Volume here forces the volume Lazy before Geometry.Height() runs.
            height = new Lazy<double?>(() => Volume == null ? default(double?) : Geometry.Height());
        }

        public int? FloorCount
        {
            get
            {
                // A null requested distance makes the nullable division null, while a null Height
                // counts as 0 floors. Example: height 10.5 over distance 3 gives 3.5, floored to
                // 3.
                var rawCount = Height.GetValueOrDefault() / FloorToFloorDistanceRequested;
                return rawCount == null ? default(int?) : (int)Math.Floor(rawCount.Value);
            }
        }

        public string EnergySimulatorName { get; }

        public double? FloorToFloorDistanceActual
        {
            get
            {
                var height = Height;
                var floorCount = FloorCount;
                // Continuing the example, 10.5 over 3 floors gives 3.5, not the requested 3.
                return height != null && floorCount != null ? height.Value / floorCount.Value : default(double?);
            }
        }

        public double? FloorToFloorDistanceRequested { get; }

        public GeometryBase Geometry { get; }

        public double? GrossFloorArea
        {
            get
            {
                var volume = Volume;
                var floorToFloorDistance = FloorToFloorDistanceActual;
                // Example: volume 420 over an actual storey height of 3.5 gives 120, the same as
                // volume times floors over height.
                return volume != null && floorToFloorDistance != null ? volume.Value / floorToFloorDistance.Value : default(double?);
            }
        }

        public Guid Id { get; }
        public bool IsVisible => obj.Visible;

        public double? Height => height.Value;

        public string Name { get; }

        public int? Occupancy
        {
            get
            {
                var footprint = GrossFloorArea;
                var occupantDensity = OccupantDensity;
                // The int cast truncates toward zero. Example: 120 times density 0.05 gives 6.
                return footprint != null && occupantDensity != null ? (int)(footprint.Value * occupantDensity.Value) : default(int?);
            }
        }

        public double? OccupantDensity => Template?.OccupantDensity();

        public string TemplateName { get; }

        public BuildingTemplate Template { get; }

        public double? Volume => volume.Value;

        public double? WindowToWallRatioE { get; }

        public double? WindowToWallRatioN { get; }

        public double? WindowToWallRatioRoof { get; }

        public double? WindowToWallRatioS { get; }

        public double? WindowToWallRatioW { get; }
    }
}

/*
 * Combines one building's own values with project-wide shoeboxer settings into one view of the
 * parameters that shape its shoebox model. Building values that may be absent fall back to fixed
 * defaults, while spacing and depth values come straight from the shared shoeboxer settings. Two
 * instances are equal when every exposed parameter matches, and the hash is built from the same
 * values, so equal settings can be grouped or looked up by value. The settings can also be turned
 * into a ShoeboxerLib builder container, which adds the template's core, perimeter, window and
 * hot-water data.
 */
using System;
using System.Collections.Generic;
using Umi.Energy.BasiliskInterop;
using Umi.RhinoServices.Buildings;

namespace Umi.Energy.Settings {
    public class BuildingSettings : IEquatable<BuildingSettings> {
        private readonly IUmiBuilding building;
        private readonly ShoeboxerSettings shoeboxerSettings;

        public BuildingSettings(IUmiBuilding building, ShoeboxerSettings shoeboxerSettings) {
            // Both inputs are required. The properties read them on every access, so later changes
            // to the building or the shared settings show through.
            this.building = building ?? throw new ArgumentNullException(nameof(building));
            this.shoeboxerSettings = shoeboxerSettings ?? throw new ArgumentNullException(nameof(shoeboxerSettings));
        }

        public double CoreDepth => shoeboxerSettings.CoreDepth;
        public double EnvelopeResolution => shoeboxerSettings.Envr;
        public double FacadeSegmentLength => shoeboxerSettings.Fdist;
        /// <summary>
        /// When the building requests no floor height, Defaults supplies 3.
        /// </summary>
        public double FloorToFloorDistance => building.FloorToFloorDistanceRequested ?? Defaults.FloorToFloorDistance;
        /// <summary>
        /// Always false, so equality, hashing and the builder container all see a non-strict floor
        /// height.
        /// </summary>
        public bool FloorToFloorStrict => false;
        public double PerimeterOffset => shoeboxerSettings.PerimeterOffset;
        public double RoomWidth => shoeboxerSettings.RoomWidth;
        public string TemplateName => building.TemplateName;
        /// <summary>
        /// Each facade falls back on its own, so a building with only WwrS set still gets 0.4 on
        /// east, north and west.
        /// </summary>
        public double WwrE => building.WindowToWallRatioE ?? Defaults.Wwr;
        public double WwrN => building.WindowToWallRatioN ?? Defaults.Wwr;
        public double WwrS => building.WindowToWallRatioS ?? Defaults.Wwr;
        public double WwrW => building.WindowToWallRatioW ?? Defaults.Wwr;

        public bool Equals(BuildingSettings other) {
            // A null other is unequal. The template takes part only through TemplateName, so two
            // buildings whose templates share a name but differ in content compare equal.
            return !ReferenceEquals(other, null)
                   && CoreDepth == other.CoreDepth
                   && EnvelopeResolution == other.EnvelopeResolution
                   && FacadeSegmentLength == other.FacadeSegmentLength
                   && FloorToFloorDistance == other.FloorToFloorDistance
                   && FloorToFloorStrict == other.FloorToFloorStrict
                   && PerimeterOffset == other.PerimeterOffset
                   && RoomWidth == other.RoomWidth
                   && TemplateName == other.TemplateName
                   && WwrE == other.WwrE
                   && WwrN == other.WwrN
                   && WwrS == other.WwrS
                   && WwrW == other.WwrW;
        }

        /// <summary>
        /// Any object that is not a BuildingSettings becomes null here and so compares unequal.
        /// </summary>
        public override bool Equals(object obj) {
            return Equals(obj as BuildingSettings);
        }

        public override int GetHashCode() {
            // Folds the same fields that Equals checks, using a fixed seed and multiplier. The
            // multiply-add wraps on overflow under C#'s default unchecked arithmetic.
            var hashCode = 449301486;
            hashCode = hashCode * -1521134295 + CoreDepth.GetHashCode();
            hashCode = hashCode * -1521134295 + EnvelopeResolution.GetHashCode();
            hashCode = hashCode * -1521134295 + FacadeSegmentLength.GetHashCode();
            hashCode = hashCode * -1521134295 + FloorToFloorDistance.GetHashCode();
            hashCode = hashCode * -1521134295 + FloorToFloorStrict.GetHashCode();
            hashCode = hashCode * -1521134295 + PerimeterOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + RoomWidth.GetHashCode();
            // A null template name hashes like an empty one, so hashing does not throw and equal
            // objects still get equal hashes.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TemplateName ?? "");
            hashCode = hashCode * -1521134295 + WwrE.GetHashCode();
            hashCode = hashCode * -1521134295 + WwrN.GetHashCode();
            hashCode = hashCode * -1521134295 + WwrS.GetHashCode();
            hashCode = hashCode * -1521134295 + WwrW.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// The one sampling rate is applied to all four facades, and each window ratio is wrapped
        /// in a one-element array.
        /// </summary>
        public ShoeboxerLib.BuilderSettingsContainer ToBuilderSettingsContainer(int samplingRate) {
            try {
                ShoeboxerLib.BuilderSettingsContainer bldgSettings = new ShoeboxerLib.BuilderSettingsContainer {
                    DhwCopCore = building.Template.Core.DomesticHotWater.CoefficientOfPerformance,
                    DhwCopPerimeter = building.Template.Perimeter.DomesticHotWater.CoefficientOfPerformance,
                    FacadeSegmentLength = FacadeSegmentLength,
                    EnvelopeResolution = EnvelopeResolution,
                    FloorToFloorDistance = FloorToFloorDistance,
                    F2FSTRICT = FloorToFloorStrict,
                    PerimeterOffset = PerimeterOffset,
                    WWRARR_E = new[] { WwrE },
                    WWRARR_N = new[] { WwrN },
                    WWRARR_S = new[] { WwrS },
                    WWRARR_W = new[] { WwrW },
                    RoomWidth = RoomWidth,
                    CoreDepth = CoreDepth,
                    CoreSettings = Conversion.Convert(building.Template.Core),
                    PerimeterSettings = Conversion.Convert(building.Template.Perimeter),
                    SamplingRateE = samplingRate,
                    SamplingRateN = samplingRate,
                    SamplingRateS = samplingRate,
                    SamplingRateW = samplingRate,
                    WindowSettings = Conversion.Convert(building.Template.Windows)
                };
                return bldgSettings;
            }
            catch (Exception e) {
                // Any failure, such as a missing template part, is rethrown with the building name
                // added, keeping the original as the inner exception.
                throw new Exception("Error creating building settings for building " + building.Name + ": " + e.Message, e);
            }
        }

        /// <summary>
        /// The default comparer handles a null on either side before calling Equals, and two nulls
        /// compare equal.
        /// </summary>
        public static bool operator ==(BuildingSettings settings1, BuildingSettings settings2) {
            return EqualityComparer<BuildingSettings>.Default.Equals(settings1, settings2);
        }

        public static bool operator !=(BuildingSettings settings1, BuildingSettings settings2) {
            return !(settings1 == settings2);
        }

        /// <summary>
        /// Fallbacks for a building that leaves its floor height or a facade ratio unset.
        /// </summary>
        public static class Defaults {
            public const double FloorToFloorDistance = 3;
            public const double Wwr = 0.4;
        }
    }
}

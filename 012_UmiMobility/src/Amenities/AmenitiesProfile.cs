/*
 * Holds a set of weighted amenities and a distance window, and turns a distance in meters into
 * walkability and bikeability scores from 0 to 1. Both scores first pass the distance through
 * MetersToEffectiveMiles, then evaluate a polynomial that is cut off at each end. CreateDefault
 * supplies a preset of nine amenities, and only parks set UsesParks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Umi.Mobility.Amenities
{
    public class AmenitiesProfile
    {
        public Amenity[] Amenities { get; set; }

        /// <summary>
        /// These two bound the window that MetersToEffectiveMiles stretches onto 400 to 2,400
        /// effective meters, so Min must be strictly below Max.
        /// </summary>
        public double MaxDistanceInMeters { get; set; }
        public double MinDistanceInMeters { get; set; }

        /// <summary>
        /// Name of the profile
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// This is recomputed from Amenities on each enumeration and left out of JSON. It yields
        /// the names of amenities whose UsesParks is false.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> NonParkLayerNames => Amenities.Where(a => !a.UsesParks).Select(a => a.Name);

        public double MetersToEffectiveMiles(double meters)
        {
            // This also catches both bounds left at zero, where range would be zero.
            if (MinDistanceInMeters >= MaxDistanceInMeters)
            {
                throw new InvalidOperationException("Amenities profile has invalid or unset distance settings");
            }

            var range = (MaxDistanceInMeters - MinDistanceInMeters);
            var max2km = 2_000;
            // The window start lands on 400 m and its end on 2,400 m, then meters become miles.
            // With the default 400..2,400 window the factor is 1, so 400 m gives about 0.249 and 0
            // m gives exactly 0.
            return ((meters - MinDistanceInMeters) * (max2km / range) + 400) / 1609.34;
        }

        public double Walkability(double meters)
        {
            var v = MetersToEffectiveMiles(meters);
            // clamp output between [0,1]
            if (v < 0) return 1;
            // 1.5 miles is about 2,414 effective meters, which is the same as 2,414 input meters
            // with the default window.
            if (v >= 1.5) return 0;
            return -1.692047329 * Math.Pow(v, 5) + 5.565669441 * Math.Pow(v, 4) - 5.002268632 * Math.Pow(v, 3)
                   + 0.2276159257 * Math.Pow(v, 2) + 0.02505831988 * v + 1.003818614;
        }

        public double Bikeability(double meters)
        {
            var v = MetersToEffectiveMiles(meters);
            if (v < 0) return 1;
            if (v >= 1.5) return 0;
            return -0.0133 * Math.Pow(v, 6) + 0.1362 * Math.Pow(v, 5) - 0.4527 * Math.Pow(v, 4) + 0.4943 * Math.Pow(v, 3) - 0.0784 * Math.Pow(v, 2) - 0.0698 * v + 1.0063;
        }

        public static AmenitiesProfile CreateDefault()
        {
            return new AmenitiesProfile
            {
                ProfileName = "SDL Standard",
                Amenities = new[]
                {
                    new Amenity() {Name = "Grocery stores", GlobalWeight = 3, DestinationWeights = new double[]{1}, UsesParks = false},
                    new Amenity() {Name = "Restaurants", GlobalWeight = 3, DestinationWeights = new double[]{30, 18, 10, 10, 9, 9, 9, 9, 8, 8}, UsesParks = false},
                    new Amenity() {Name = "Coffee", GlobalWeight = 2, DestinationWeights = new double[]{5, 3}, UsesParks = false},
                    new Amenity() {Name = "Shopping", GlobalWeight = 2, DestinationWeights = new double[]{10, 9, 8, 7, 6}, UsesParks = false},
                    new Amenity() {Name = "Banks", GlobalWeight = 1, DestinationWeights = new double[]{1}, UsesParks = false},
                    new Amenity() {Name = "Books", GlobalWeight = 1, DestinationWeights = new double[]{1}, UsesParks = false},
                    new Amenity() {Name = "Entertainment", GlobalWeight = 1, DestinationWeights = new double[]{1}, UsesParks = false},
                    new Amenity() {Name = "Schools", GlobalWeight = 1, DestinationWeights = new double[]{1}, UsesParks = false},
                    new Amenity() {Name = "Parks", GlobalWeight = 1, DestinationWeights = new double[]{1}, UsesParks = true}
                },
                MinDistanceInMeters = 400,
                MaxDistanceInMeters = 2_400,
            };
        }
    }
}

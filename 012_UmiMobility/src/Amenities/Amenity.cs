using Newtonsoft.Json;
using System.Linq;

namespace Umi.Mobility.Amenities
{
    public class Amenity
    {
        public string Name { get; set; }

        public double GlobalWeight { get; set; }


        /// <summary>
        /// Weights placing a higher value on multiple destinations of the same amenity.
        /// </summary>
        public double[] DestinationWeights { get; set; }


        public bool UsesParks { get; set; }

        [JsonIgnore]
        public double[] NormalizedDestinationWeights
        {
            get
            {
                // Example: Coffee {5, 3} sums to 8, giving {0.625, 0.375}. A zero sum yields NaN
                // or infinite weights.
                var tot = DestinationWeights.Sum();
                return DestinationWeights.Select(w => w / tot).ToArray();
            }
        }
    }
}

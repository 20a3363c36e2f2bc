/*
 * Turns a map from amenity categories to their trip sinks into a GeoJSON-shaped FeatureCollection
 * for Newtonsoft.Json. FromSinkSet tags every sink with its category's name and builds one
 * AmenityFeature per sink, holding only the location's X and Y as a Point. Each item of the
 * features list is written through AmenityFeatureGeoJsonConverter.
 */
using Rhino.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using Umi.Mobility.Amenities;

namespace Umi.Mobility.GeoJson
{
    class AmenityFeature
    {
        public string AmenityType { get; set; }

        public string type { get { return "Feature"; } }

        public Point geometry { get; set; }
    }

    class AmenityFeatureCollection
    {
        public string type { get { return "FeatureCollection"; } }

        [JsonProperty(ItemConverterType = typeof(AmenityFeatureGeoJsonConverter))]
        public IList<AmenityFeature> features { get; set; } = new List<AmenityFeature>();

        public static AmenityFeatureCollection FromSinkSet(Dictionary<Amenity, IList<TripSink>> sinks)
        {
            // A category with an empty sink list adds no features, and an empty dictionary gives
            // an empty collection.
            var featuresList = 
                sinks.
                SelectMany((kvp) => {
                    var typeName = kvp.Key.Name;
                    return kvp.Value.Select(sink => new { Type = typeName, Sink = sink });
                }).
                Select(x => FeatureFromTripSink(x.Type, x.Sink)).
                ToList();

            return new AmenityFeatureCollection
            {
                features = featuresList
            };
        }

        private static AmenityFeature FeatureFromTripSink(string amenityType, TripSink sink)
        {
            // Only X and Y are copied, so any Z of the location is dropped.
            var x = sink.Location.X;
            var y = sink.Location.Y;
            var point = new Point(x,y);

            return new AmenityFeature
            {
                AmenityType = amenityType,
                geometry = point
            };
        }
    }
}

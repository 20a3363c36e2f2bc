/*
 * Reads and writes AmenityFeature JSON in GeoJSON form, where AmenityType sits under a nested
 * properties object as amenityType. Reading fills the feature from the whole JSON and then takes
 * the type from properties, and writing does the reverse.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Umi.Mobility.GeoJson
{
    public class AmenityFeatureGeoJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(AmenityFeature);
        }

        public override bool CanRead => true;
        public override bool CanWrite => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var af = new AmenityFeature();

            var j = JObject.Load(reader);
            // This populates the feature from the JSON text with default settings, not with the
            // passed serializer.
            JsonConvert.PopulateObject(j.ToString(), af);


            var p = (JObject)j["properties"];
            // This throws if properties or its amenityType entry is missing.
            af.AmenityType = p["amenityType"].ToString();

            return af;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var o = JObject.FromObject(value);
            var cat = o["AmenityType"];
            o.Remove("AmenityType");
            o.Add("properties", JObject.FromObject(new { amenityType = cat }, serializer));

            o.WriteTo(writer);
        }
    }
}

// Stand-in for ArchsimLib (outside energy-modelling library): JSON serialization of models, settings and library components.
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ArchsimLib
{
    /// <summary>Newtonsoft JSON: public fields and properties, or only the [DataMember]s of a [DataContract] type (LibraryComponent's heirs).</summary>
    public static class Serialization
    {
        static readonly JsonSerializerSettings Settings = new()
        {
            Formatting = Formatting.Indented,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string Serialize<T>(T obj) => JsonConvert.SerializeObject(obj, Settings);

        public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
    }

    /// <summary>Base of the settings containers kept in a library; their [DataMember]s are what is written.</summary>
    [DataContract]
    public abstract class LibraryComponent
    {
        public static T Deserialize<T>(string json) => Serialization.Deserialize<T>(json);

        public string Serialize() => Serialization.Serialize<object>(this);
    }
}

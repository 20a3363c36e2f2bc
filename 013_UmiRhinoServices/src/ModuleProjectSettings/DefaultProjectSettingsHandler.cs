/*
 * Reads and writes one settings object of type T as indented JSON with Newtonsoft.Json, for a
 * module's project settings stored under FilenameInBundle. One default factory, either the one
 * passed in or new T(), serves both CreateDefault and the fallback in Deserialize, so an
 * unreadable stream gives defaults instead of an error.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace Umi.RhinoServices.ModuleProjectSettings
{
    public class DefaultProjectSettingsHandler<T> : IModuleProjectSettingsHandler
        where T : new()
    {
        private readonly Func<T> createDefault;

        public DefaultProjectSettingsHandler(string filenameInBundle) : this(filenameInBundle, () => new T()) { }

        public DefaultProjectSettingsHandler(string filenameInBundle, Func<T> createDefault)
        {
            this.createDefault = createDefault;
            FilenameInBundle = filenameInBundle;
        }

        public string FilenameInBundle { get; }

        public Type SettingsObjectType => typeof(T);

        public object CreateDefault()
            => createDefault();

        public object Deserialize(Stream stream)
        {
            try
            {
                using var reader = new JsonTextReader(new StreamReader(stream));
                var ser = new JsonSerializer();
                var result = ser.Deserialize<T>(reader);
                // A JSON null literal deserializes to null; throwing here sends that case into the
                // catch below, so a default is returned.
                return result ?? throw new Exception("The stream contents could not be deserialized");
            }
            catch
            {
                // Any failure, malformed JSON included, gives a fresh default instead of
                // propagating.
                return createDefault();
            }
        }

        public void Serialize(object settings, Stream stream)
        {
            using var writer = new JsonTextWriter(new StreamWriter(stream));
            new JsonSerializer { Formatting = Formatting.Indented }
                .Serialize(writer, settings);
        }
    }
}

/*
 * Loads a Basilisk template library from a file, choosing the loader by extension. Each of the
 * three loaders can be replaced through an optional constructor delegate; null selects a default
 * that reads the file. Load uses the JSON loader for .json files. For .xml files it tries the
 * current XML reader, falls back to the legacy one, and wraps any loader failure in an Exception
 * that names the path.
 */
using System;
using System.IO;
using Basilisk.Core;

namespace Umi.RhinoServices.Templates
{
    internal class TemplateLibraryLoader
    {
        private readonly Func<string, Library> loadFromJsonPath;
        private readonly Func<string, Library> loadFromLegacyXmlPath;
        private readonly Func<string, Library> loadFromXmlPath;

        public TemplateLibraryLoader(Func<string, Library> loadFromJsonPath = null, Func<string, Library> loadFromXmlPath = null, Func<string, Library> loadFromLegacyXmlPath = null)
        {
            // A null from Library.FromJson is turned into an exception, so the default JSON loader
            // does not return null.
            this.loadFromJsonPath = loadFromJsonPath ?? (path => Library.FromJson(File.ReadAllText(path)) ?? throw new Exception("Template library failed to load"));
            this.loadFromLegacyXmlPath = loadFromLegacyXmlPath ?? (path => Basilisk.Legacy.Conversion.Convert(Basilisk.Legacy.Library.Load(path)));
            this.loadFromXmlPath = loadFromXmlPath ?? (path => Library.FromXml(File.ReadAllText(path)));
        }

        public Library Load(string path)
        {
            var extension = Path.GetExtension(path);
            // The extension match is case-sensitive, so ".JSON" hits the default arm. That
            // ArgumentException is thrown outside the try below, so it is not wrapped.
            var loadFile = extension switch
            {
                ".json" => loadFromJsonPath,
                ".xml" => (string text) =>
                {
                    // Any failure of the current XML reader, not only a format mismatch, triggers
                    // the legacy reader; if that throws too, only its exception reaches the
                    // wrapper below.
                    try
                    {
                        return loadFromXmlPath(text);
                    }
                    catch
                    {
                        return loadFromLegacyXmlPath(path);
                    }
                },
                _ => throw new ArgumentException($"Template library file '{path}' cannot be loaded because it has an unknown extension")
            };

            try
            {
                return loadFile(path);
            }
            catch (Exception e)
            {
                throw new Exception($"Template library file '{path}' could not be loaded ({e.Message})", e);
            }
        }
    }
}

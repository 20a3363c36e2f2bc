using System.IO;
using System.Linq;

namespace Umi.RhinoServices.Weather
{
    /// <summary>A file used for climate information that contains weather data.</summary>
    public class EpwFile
    {
        private EpwFile(string path)
        {
            // Only the first line is read, and its second comma-separated field becomes the
            // location. An empty file makes First throw, and a first line with no comma makes the
            // index throw.
            this.Location = File.ReadLines(path).First().Split(',')[1];
        }

        /// <summary>The name of the location where weather data was collected.</summary>
        public string Location { get; }

        /// <summary>
        ///  Reads an EPW file.
        /// </summary>
        /// <param name="path">The file's path.</param>
        /// <returns>The file.</returns>
        public static EpwFile Read(string path)
        {
            // Reading happens at once here, so any error opening or parsing the file comes out of
            // this call.
            return new EpwFile(path);
        }
    }
}

using System;

namespace Umi.RhinoServices.Weather
{
    /// <summary>Describes a change of weather file.</summary>
    public class WeatherFileSwitchEventArgs : EventArgs
    {
        public WeatherFileSwitchEventArgs(string oldPath, string oldLocationName, string newPath,
            string newLocationName)
        {
            // The names here are the location names passed in, not file names.
            NewName = newLocationName;
            NewPath = newPath;
            OldName = oldLocationName;
            OldPath = oldPath;
        }

        /// <summary>The name of the new weather file.</summary>
        public string NewName { get; }

        /// <summary>The path to the new weather file.</summary>
        public string NewPath { get; }

        /// <summary>The name of the previous weather file.</summary>
        public string OldName { get; }

        /// <summary>The path to the previous weather file.</summary>
        public string OldPath { get; }
    }
}

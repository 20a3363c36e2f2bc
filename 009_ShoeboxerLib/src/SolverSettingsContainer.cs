/*
 * Holds settings for the solver run as [DataMember] members with defaults: parallelism, shading
 * mode, which calculations to perform, tool and library locations, thermal model settings, weather
 * file and project location.
 */
using System.Runtime.Serialization;
using ArchsimLib;
using static ArchsimLib.LibraryComponent;


namespace ShoeboxerLib
{
    /// <summary>
    /// Contains settings for the ANN solver.
    /// </summary>
    public class SolverSettingsContainer : LibraryComponent
    {
        /// <summary>
        /// Builds the copy by serializing this instance with the inherited Serialize and
        /// deserializing the result into a new object.
        /// </summary>
        public SolverSettingsContainer Clone()
        {
            return Deserialize<SolverSettingsContainer>(this.Serialize());
        }

       [DataMember]
        public int DegreeOfParallelism = 8;


        [DataMember]
        public string SHADING = "Full";

        /// <summary>
        /// CBRAD and CBEPLUS switch the radiation and EnergyPlus load calculations on and off; both
        /// start on.
        /// </summary>
        [DataMember]
        public bool CBRAD = true; // Calculate Solar Radiation

        [DataMember]
        public bool CBEPLUS = true; // Calculate EnergyPlus Loads

        //Daysim Ambient settings, provides user with control over Daysim-lite Illuminance results accuracy

        [DataMember]
        public string RADPARAM = "-I -h -dp 2048 -ms 0.063 -ds .2 -dt .05 -dc .75 -dr 3 -st .01 -lr 12 -lw .0005 -ab 1 -ad 1000 -as 500 -ar 500 -aa 0.2"; //Ds_lite Settings


        [DataMember]
        public string RadiancePath = @"C:\UD\bin\Radiance";


        [DataMember]
        public string DaysimPath = @"C:\UD\bin\DAYSIM";

        [DataMember]
        public string RadianceMaterialLib = @"C:\UD\lib\material_lib.rad";


        [DataMember]
        public ThermalModelSettingsContainer tmSettings = new ThermalModelSettingsContainer();


        [DataMember]
        public string WeatherFileName = "";


        [DataMember]
        public string WeatherFilePath = "";


        [DataMember]
        public string ProjectName = "default";


        [DataMember]
        public string ProjectDirectory = @"C:\UD\temp";
    }
}

/*
 * Holds the geometry and workflow settings for building a model as public members marked
 * [DataMember], each with a default where one is given. The sampling rates set how many sensor
 * clusters the per-orientation k-means step keeps for each facade direction. JSON conversion goes
 * through ArchsimLib.Serialization. Clone round-trips the instance through the inherited Serialize
 * and Deserialize to get a separate object.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using ArchsimLib;
using Rhino;
using static ArchsimLib.LibraryComponent;

namespace ShoeboxerLib
{
    /// <summary>
    /// Contains settings for model creation (Geometry and Workflow).
    /// </summary>
    public class BuilderSettingsContainer : LibraryComponent
    {
        [DataMember]
        public double FacadeSegmentLength = 1; // Default Value;

        /// <summary>
        /// Read from the first building's settings as the k-means cluster count for north-facing
        /// sensors; the E, S and W rates below do the same for their orientations.
        /// </summary>
        [DataMember]
        public int SamplingRateN = 1;

        [DataMember]
        public int SamplingRateE = 1;

        [DataMember]
        public int SamplingRateS = 1;

        [DataMember]
        public int SamplingRateW = 1;

        [DataMember]
        public double EnvelopeResolution = 2.0; // Default Value;

        [DataMember]
        public double EnvelopeResolutionSimple;
        [DataMember]
        public double FloorToFloorDistance = 4.0; // Default Value;

        [DataMember]
        public bool F2FSTRICT;
        [DataMember]
        public double PerimeterOffset = 6; // Default Value;

        [DataMember]
        public int VerticalShadingDiv = 40;
        [DataMember]
        public int HorizontalShadingDiv = 30;

        /// <summary>
        /// Window-to-wall ratios per orientation, held as arrays that start with one value of 0.5.
        /// </summary>
        [DataMember]
        public double[] WWRARR_N = { 0.5 };
        [DataMember]
        public double[] WWRARR_S = { 0.5 };
        [DataMember]
        public double[] WWRARR_E = { 0.5 };
        [DataMember]
        public double[] WWRARR_W = { 0.5 };

        //Shoeboxer settings
        [DataMember]
        public double RoomWidth = 3;
        [DataMember]
        public double CoreDepth = 3;

        [DataMember]
        public double DhwCopCore { get; set; } = 0.85;
        [DataMember]
        public double DhwCopPerimeter { get; set; } = 0.85;
        [DataMember]
        public ArchsimLib.ZoneDefinition PerimeterSettings = new ZoneDefinition();
        [DataMember]
        public ArchsimLib.ZoneDefinition CoreSettings = new ZoneDefinition();

        [DataMember]
        public WindowSettings WindowSettings = new WindowSettings();

        public static BuilderSettingsContainer fromJSON(string json)
        {
            return ArchsimLib.Serialization.Deserialize<BuilderSettingsContainer>(json);
        }

        public string toJSON()
        {
            return ArchsimLib.Serialization.Serialize(this);
        }
       

        public BuilderSettingsContainer Clone()
        {
            return Deserialize<BuilderSettingsContainer>(this.Serialize());
        }

        /// <summary>
        /// Walks the public properties, inherited ones included, and writes the name of each null
        /// one to the Rhino command line; the result is true whatever is found.
        /// </summary>
        public bool isValid()
        {
            foreach (PropertyInfo prop in typeof(BuilderSettingsContainer).GetProperties())
            {
                if (prop.GetValue(this) == null) {
                    RhinoApp.WriteLine(prop.Name.ToString() +  " IS NULL");
                }
            }
            return true;
        }
   }
}

/*
 * Describes a scenario as named building groups, each holding samples that point to result files,
 * in a shape laid out for XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ShoeboxerLib
{
    [System.Serializable]
    public class VamSzenario
    {
        public VamSzenario() { }
   
        public string Name = "";
      
        /// <summary>
        /// Serialized as a BuildingGroups element with one VamGroup child per group; Samples below
        /// follows the same pattern with VamSample.
        /// </summary>
        [XmlArray("BuildingGroups")]
        [XmlArrayItem(typeof(VamGroup), ElementName = "VamGroup")]
        public List<VamGroup> BuildingGroups = new List<VamGroup>();
    }
    [System.Serializable]
    public class VamGroup
    {
        public VamGroup() { }


        public string Name = "";
        public int ID = -1;
        [XmlArray("Samples")]
        [XmlArrayItem(typeof(VamSample), ElementName = "VamSample")]
        public List<VamSample> Samples = new List<VamSample>();
    }
    [System.Serializable]
    public class VamSample
    {
        public VamSample() { }
        public VamSample(string _Path, int _ID)
        {
            ResultFilePath = _Path;
            ID = _ID;
        }
        public int ID = -1;
        public string ResultFilePath = "";
    }

}

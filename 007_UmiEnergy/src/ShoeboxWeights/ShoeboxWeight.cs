using ShoeboxerLib;

namespace Umi.Energy.ShoeboxWeights
{
    /// <summary>The floor area of a building that one shoebox model stands for (its perimeter zone's; the core follows it).</summary>
    public class ShoeboxWeight
    {
        public string Project { get; set; }
        public Guid BuildingId { get; set; }
        public string BuildingName { get; set; }
        public string GroupId { get; set; }
        public string Shoebox { get; set; }
        /// <summary>m².</summary>
        public double AreaWeight { get; set; }
        /// <summary>The model the simulation wrote.</summary>
        public string IdfPath { get; set; }
        /// <summary>Where the model is kept: IdfPath, or its copy in the project bundle (ShoeboxWeightMaster.SetShoeboxPath).</summary>
        public string ShoeboxPath { get; set; }

        /// <summary>One weight per building of the group and cluster id.</summary>
        public static IEnumerable<ShoeboxWeight> ExtractAll(BuildingGroup bg, string projectName) =>
            bg.Buildings.SelectMany(b => b.shoeboxAreaWeights.Select(w =>
            {
                var run = bg.ClusterModel(w.Key).settings.LaunchSettings;
                var idf = run.WORKDIR + "/" + run.PROJNAME + ".idf";
                return new ShoeboxWeight
                {
                    Project = projectName, BuildingId = Guid.Parse(b.RhinoDocID), BuildingName = b.Name, GroupId = bg.groupID,
                    Shoebox = run.PROJNAME, AreaWeight = w.Value, IdfPath = idf, ShoeboxPath = idf
                };
            })).ToList();
    }
}

/*
 * Holds a building's measured areas and derives from them the ratios and depths used for
 * clustering. CalculateRatios must run after the area fields and Floor2FloorDistanceReal are set,
 * because floor2fac, roof2floorRatio and ground2floorRatio are stored only there, while core2perim
 * is computed on each read. The four members marked KMeansValueAttribute are the values clustering
 * reads. Instances round-trip through JSON via Serialization.
 */
using ArchsimLib;
using static ShoeboxerLib.ClusteringKmeans;

namespace ShoeboxerLib;

[Serializable]
public class GeometricProperties
{
    public double Height;
    public double Floor2FloorDistanceReal;
    public double FacadeArea;
    public double PerimeterArea;
    public double CoreArea;
    public double RoofArea;
    public double BaseArea;
    public double AdiabaticArea;

    public double adjustedDepth;
    public double adjustedDepthCore;
    public double depthOfRoof;
    public double depthOfRoofCore;
    public double depthOfGround;
    public double depthOfGroundCore;

    public static GeometricProperties fromJSON(string json)
    {
        return Serialization.Deserialize<GeometricProperties>(json);
    }

    public string toJSON()
    {
        return Serialization.Serialize(this);
    }


    public int CLUSTERID = -1;

    public GeometricProperties()
    {
    }

    [KMeansValueAttribute]
    public double floor2fac
    {
        get;
        set;
    }

    [KMeansValueAttribute]
    public double core2perim => CoreArea / PerimeterArea;

    [KMeansValueAttribute]
    public double roof2floorRatio
    {
        get;
        set;
    }

    [KMeansValueAttribute]
    public double ground2floorRatio
    {
        get;
        set;
    }

    public void CalculateRatios()
    {
        floor2fac = PerimeterArea / FacadeArea;
        // Roof areas of 1 or less count as no roof. The ratio divides by total floor area,
        // perimeter plus core: RoofArea 200, PerimeterArea 150 and CoreArea 50 give 1.0.
        if (RoofArea > 1) roof2floorRatio = RoofArea / (PerimeterArea + CoreArea);
        else roof2floorRatio = 0;

        if (BaseArea > 1) ground2floorRatio = BaseArea / (PerimeterArea + CoreArea);
        else ground2floorRatio = 0;

        // For example, floor2fac 0.5 with a 3 m floor-to-floor distance gives an adjusted depth of
        // 1.5.
        adjustedDepth = floor2fac * Floor2FloorDistanceReal;
        adjustedDepthCore = core2perim * adjustedDepth;
        // A core depth below 0.1 is replaced by 0.5, so a zero CoreArea still yields a core depth
        // of 0.5 rather than 0.
        if (adjustedDepthCore < 0.1) adjustedDepthCore = 0.5;

        // Roof and ground depths scale the perimeter and core depths by the same ratio, so a ratio
        // of zero gives zero depth.
        depthOfRoof = roof2floorRatio * adjustedDepth;
        depthOfRoofCore = roof2floorRatio * adjustedDepthCore;

        depthOfGround = ground2floorRatio * adjustedDepth;
        depthOfGroundCore = ground2floorRatio * adjustedDepthCore;
    }

    public override string ToString()
    {
        return $"GeometricProperties:\r\nFacadeArea {FacadeArea}" +
               $"\r\nPerimeterArea {PerimeterArea}" +
               $"\r\nCoreArea {CoreArea}" +
               $"\r\nRoofArea {RoofArea}" +
               $"\r\nBaseArea {BaseArea}" +
               $"\r\nAdiabaticArea {AdiabaticArea}" +
               $"\r\nFloor2Fac {floor2fac}" +
               $"\r\nCore2perim {core2perim}" +
               $"\r\nRoof2Floor {roof2floorRatio}" +
               $"\r\nGround2Floor {ground2floorRatio}";
    }
}

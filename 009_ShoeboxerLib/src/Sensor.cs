/*
 * A Sensor is a point on a building envelope with a position, normal, segment length and compass
 * orientation. CLUSTERVAL, its single KMeans value, is what VectorToClusterOn returns, and
 * clustering assigns CLUSTERID. SensorSerializable copies these fields into a plain serializable
 * form.
 */
using static ShoeboxerLib.ClusteringKmeans;
using Rhino.Geometry;

namespace ShoeboxerLib;

[Serializable()]
public class SensorSerializable
{
    public int CLUSTERID = 0;
    public double CLUSTERVAL;
    public Point3d node;
    public Vector3d normal;
    public double segmentLength;
    public Orientation Orient;

    public SensorSerializable()
    {
    }

    public SensorSerializable(Sensor s)
    {
        CLUSTERID = s.CLUSTERID;
        CLUSTERVAL = s.CLUSTERVAL;
        node = s.node;
        normal = s.normal;
        segmentLength = s.segmentLength;
        Orient = s.Orient;
    }
}

[Serializable()]
public class Sensor : IKMeansClusterable
{
    public int CLUSTERID
    {
        get;
        set;
    }

    [KMeansValueAttribute]
    public double CLUSTERVAL
    {
        get;
        set;
    }

    public Orientation Orient;
    public Point3d node;
    public Vector3d normal;
    public double segmentLength;

    public double[] VectorToClusterOn()
    {
        return new[] { CLUSTERVAL };
    }

    //function to find the angle X axis and Y axis make in degrees
    private int angleToNorth()
    {
        // The normal is flattened and rotated 180°, then atan2(X, Y) + 180 is taken. A normal
        // toward +Y gives 360, which wraps to 0; +X gives 90. A vertical normal flattens to zero,
        // atan2(0,0) is 0, and the angle becomes 180.
        var vector = new Vector3d(normal.X, normal.Y, 0);
        vector.Unitize();
        vector.Rotate(-Math.PI, Vector3d.ZAxis);
        var angle = (int)Math.Round(Math.Atan2(vector.X, vector.Y) * 180 / Math.PI + 180);

        if (angle > 359)
        {
            angle = 0;
        }

        return angle;
    }

    public void setOrientation()
    {
        //Find Angle to north
        var angle = angleToNorth();

        // East and west include their 45/135 and 225/315 boundaries. South is strictly between 135
        // and 225, and everything else, 316 through 44, is north.
        if (angle >= 45 && angle <= 135)
        {
            Orient = Orientation.East;
        }
        else if (angle > 135 && angle < 225)
        {
            Orient = Orientation.South;
        }
        else if (angle >= 225 && angle <= 315)
        {
            Orient = Orientation.West;
        }
        else
        {
            Orient = Orientation.North;
        }
    }

    public double[] rad { get; set; }

    public void SetSensorRadArr(int _h_start, int _h_stop)
    {
        // The length is the hour span in either order: 8 and 20 give 12.
        rad = new double[Math.Abs(_h_start - _h_stop)];
    }
}

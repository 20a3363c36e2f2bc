/*
 * A GeoJSON Point geometry whose lowercase member names serialize as the GeoJSON keys, with
 * coordinates stored as [x, y].
 */
using Newtonsoft.Json;

namespace Umi.Mobility.GeoJson
{
    class Point
    {
        public Point()
        {
        }

        public Point(double x, double y)
        {
            coordinates = new double[] { x, y };
        }

        public string type => "Point";
        public double[] coordinates { get; set; }
    }
}

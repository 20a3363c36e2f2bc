// Stand-in for ClipperLib (Clipper 5 API), handing on to Clipper2
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X, Y;
        public IntPoint(long x, long y) { X = x; Y = y; }
    }

    public enum JoinType { jtMiter }

    public static class Clipper
    {
        /// <summary>Offsets closed integer polygons by delta (negative shrinks); autoFix first rebuilds them even-odd so outers and holes are oriented right.</summary>
        public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> poly, double delta, JoinType jointype, double MiterLimit, bool AutoFix)
        {
            var paths = new C2.Paths64(poly.Select(p => new C2.Path64(p.Select(q => new C2.Point64(q.X, q.Y)))));
            if (AutoFix) paths = C2.Clipper.Union(paths, C2.FillRule.EvenOdd);
            return C2.Clipper.InflatePaths(paths, delta, C2.JoinType.Miter, C2.EndType.Polygon, MiterLimit)
                .Select(p => p.Select(q => new IntPoint(q.X, q.Y)).ToList()).ToList();
        }
    }
}

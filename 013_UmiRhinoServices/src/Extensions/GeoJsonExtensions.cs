namespace Umi.RhinoServices.Extensions
{
    public static class GeoJsonExtensions
    {
        /// <summary>
        /// Computes the shoelace sum of a closed loop, which equals twice its signed area.
        /// Source: http://mathworld.wolfram.com/PolygonArea.html
        /// </summary>
        /// <param name="loop">The coordinates of a closed linestring</param>
        /// <returns>A positive number for linestrings with counter-clockwise orientation, and a negative number for linestrings with clockwise orientation</returns>
        public static double SignedArea(this double[][] loop)
        {
            // First() and Last() throw on an empty array, and a point with fewer than two
            // coordinates throws on indexing.
            if (loop.First()[0] != loop.Last()[0] || loop.First()[1] != loop.Last()[1])
                throw new ArgumentException("The loop is not closed", nameof(loop));

            // Sums x_a·y_b − y_a·x_b over consecutive points; e.g. the unit square
            // (0,0),(1,0),(1,1),(0,1),(0,0) gives 2, twice its area.
            return (
                from edge in loop.Take(loop.Length - 1).Zip(
                    loop.Skip(1),
                    (a, b) => new { a, b }
                )
                select edge.a[0] * edge.b[1] - edge.a[1] * edge.b[0]
            ).Sum();
        }
    }
}

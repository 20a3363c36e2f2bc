/*
 * Builds a GeoJSON MultiPolygon footprint from Rhino Breps. It picks faces that lie on the ground
 * plane and face downward, turns each one's outer loop into a 2D ring with positive signed area,
 * and makes each ring its own polygon.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices.Summarization
{
    [SuppressMessage("Design", "CA1051:Do not declare visible instance fields", Justification = "Fields follow the GeoJSON specification")]
    internal class MultiPolygon
    {
        public string type => "MultiPolygon";

        public double[][][][] coordinates { get; private set; }

        public static MultiPolygon FromBrep(Brep brep, double groundEps)
        {
            // Wraps the single Brep in a one-element sequence so both entry points share the same
            // face selection.
            return FromBreps(Enumerable.Repeat(brep, 1), groundEps);
        }

        public static MultiPolygon FromBreps(IEnumerable<Brep> breps, double groundEps)
        {
            bool RepresentsOuterGroundFace(BrepFace f)
            {
                var domainX = f.Domain(0);
                var domainY = f.Domain(1);
                var midX = (domainX.Min + domainX.Max) / 2;
                var midY = (domainY.Min + domainY.Max) / 2;

                // A face counts when the point at the midpoint of its parameter domain is within
                // groundEps of Z = 0 and its normal there is antiparallel to +Z (IsParallelTo
                // returns -1). This is the bottom face of a solid resting on the ground.
                return RhinoMath.EpsilonEquals(((Surface)f).PointAt(midX, midY).Z, 0, groundEps)
                    && ((Surface)f).NormalAt(midX, midY).IsParallelTo(Vector3d.ZAxis) == -1;
            }

            var outerGroundFaces = from brep in breps
                                   where brep is not null
                                   from face in brep.Faces
                                   where RepresentsOuterGroundFace(face)
                                   let amp = AreaMassProperties.Compute(face)
                                   select new
                                   {
                                       Face = face,
                                       AreaMassProperties = amp
                                   };

            var faceFootPolygons = new List<double[][][]>();

            // Faces whose area mass properties come back null are skipped; the computed values are
            // used only for this check.
            foreach (var notVm in outerGroundFaces.Where(x => x.AreaMassProperties is not null))
            {
                // Only outer loops that convert exactly to a polyline are kept; curved outlines
                // produce nothing, and inner loops are never written.
                if (notVm.Face.OuterLoop.To3dCurve().TryGetPolyline(out var polyline))
                {
                    var coords = polyline.Select(p => new[] { p.X, p.Y }).ToArray();

                    // Rings with negative signed area are reversed, so every ring written has
                    // positive signed area.
                    if (coords.SignedArea() < 0)
                    {
                        coords = coords.Reverse().ToArray();
                    }

                    // Each polygon holds exactly one ring.
                    faceFootPolygons.Add(new double[][][] { coords });
                }
            }

            return new MultiPolygon
            {
                coordinates = faceFootPolygons.ToArray()
            };
        }
    }
}

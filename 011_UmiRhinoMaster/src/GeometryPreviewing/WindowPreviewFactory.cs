/*
 * Builds display previews of windows and skylights for a building's Brep from its window-to-wall
 * ratios. Each face is sorted by its normal. Roughly vertical faces get one window strip per
 * storey, with the ratio of the nearest compass direction. Upward faces within 45 degrees of
 * vertical get a scaled copy of the face as a skylight. All previews share one display material,
 * which the factory owns and releases in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Previewing;

namespace Umi.RhinoMaster.GeometryPreviewing
{
    public class WindowPreviewFactory : IDisposable
    {
        /// <summary>
        /// Maps the four horizontal axes to ratio getters: +Y gives WwrN, -Y gives WwrS, +X gives
        /// WwrE and -X gives WwrW.
        /// </summary>
        private static readonly Dictionary<Vector3d, Func<PreviewGenerationInfo, double>> closestWwrs = new Dictionary<Vector3d, Func<PreviewGenerationInfo, double>>()
        {
            { Vector3d.YAxis, info => info.WwrN },
            { -Vector3d.YAxis, info => info.WwrS },
            { Vector3d.XAxis, info => info.WwrE },
            { -Vector3d.XAxis, info => info.WwrW }
        };

        /// <summary>
        /// The same instance is passed to every WindowPreview, so disposing the factory affects
        /// previews that still hold it.
        /// </summary>
        private readonly DisplayMaterial material;

        /// <summary>
        /// This tolerance is used both for the planarity tests and for the plane intersections.
        /// </summary>
        public double Eps { get; set; } = 0.001;

        /// <summary>
        /// This is the distance each preview is pushed along the face normal.
        /// </summary>
        public double Offset { get; set; } = 0.01;

        public WindowPreviewFactory(System.Drawing.Color color)
        {
            material = new DisplayMaterial
            {
                Diffuse = color,
                Emission = color,
                Transparency = 0.0
            };
        }

        public void Dispose()
        {
            material.Dispose();
        }

        /// <summary>
        /// The result is lazy: faces are processed only as the caller enumerates it.
        /// </summary>
        public IEnumerable<IPreview> CreatePreviews(PreviewGenerationInfo info)
        {
            if (info.Geometry is null)
            {
                return Enumerable.Empty<IPreview>();
            }
            return info.Geometry.Faces
                .SelectMany(face => CreateFacePreviews(face, info))
                .Select(geometry => new WindowPreview(geometry, material));
        }

        private IEnumerable<Brep> CreateFacePreviews(BrepFace face, PreviewGenerationInfo info)
        {
            // Without a floor-to-floor distance, no face gets any preview, skylights included.
            if (!info.FloorToFloorDistance.HasValue)
            {
                return Enumerable.Empty<Brep>();
            }

            Vector3d normal = face.NormalAt(0, 0);
            // The normal is sampled at parameter (0,0) only. A wall with normal (0.9,-0.3,0) lies
            // closest in angle to +X, so it uses WwrE.
            if (normal.IsPerpendicularTo(Vector3d.ZAxis))
            {
                var closestKvp = closestWwrs.OrderBy(kvp => Vector3d.VectorAngle(normal, kvp.Key)).First();
                double closestWwr = closestKvp.Value(info);
                return CreateFacadePreviews(face, info.FloorToFloorDistance.Value, closestWwr);
            }
            else if (normal.IsParallelTo(Vector3d.ZAxis, Math.PI / 4) == 1)
            {
                return CreateSkylight(face, info.WwrRoof);
            }
            return Enumerable.Empty<Brep>();
        }

        private IEnumerable<Brep> CreateFacadePreviews(BrepFace face, double f2f, double wwr)
        {
            if (double.IsNaN(wwr) || wwr == 0)
            {
                yield break;
            }
            // The window is centred vertically within each storey. With f2f 3 and wwr 0.4, the
            // bottom is 3*(0.5-0.2) = 0.9 and the height is 1.2, so the window spans 0.9 to 2.1
            // above the floor.
            double windowBottom = f2f * (0.5 - (wwr / 2.0));
            double windowHeight = f2f * wwr;

            var faceBrep = face.DuplicateFace(true);
            BoundingBox bbox = faceBrep.GetBoundingBox(accurate: false);
            // The storey count rounds up, so a 10-high face with f2f 3 gives 4 storeys. A cut that
            // misses the face produces no curve, so that storey is skipped.
            int floorCount = (int)Math.Ceiling((bbox.Max.Z - bbox.Min.Z) / f2f);
            if (!face.TryGetPlane(out Plane facePlane, Eps))
            {
                faceBrep?.Dispose();
                yield break;
            }
            // The normal is normalised first, so the shift equals Offset regardless of the
            // normal's length.
            Vector3d moveOffFacade = (facePlane.Normal / facePlane.Normal.Length) * Offset;
            for (int i = 0; i < floorCount; ++i)
            {
                double zb = bbox.Min.Z + i * f2f + windowBottom;
                double zt = zb + windowHeight;
                // Only Z matters here, because the cutting planes are horizontal.
                Point3d ptB = new Point3d { X = bbox.Min.X, Y = bbox.Min.Y, Z = zb };
                Point3d ptT = new Point3d { X = bbox.Min.X, Y = bbox.Min.Y, Z = zt };
                var plB = new Plane(ptB, Vector3d.ZAxis);
                var plT = new Plane(ptT, Vector3d.ZAxis);
                // A storey gets a window only if each cut yields exactly one curve. A face that a
                // cut crosses in several pieces gets no window on that storey.
                if (Intersection.BrepPlane(faceBrep, plB, Eps, out Curve[] curvesB, out _) && curvesB.Length == 1 &&
                    Intersection.BrepPlane(faceBrep, plT, Eps, out Curve[] curvesT, out _) && curvesT.Length == 1)
                {
                    // The loop runs along the bottom and then back along the top in reverse,
                    // closing on the first point. This keeps the outline from crossing itself when
                    // both cuts run the same way.
                    Point3d[] windowPoints =
                    {
                        curvesB[0].PointAtStart,
                        curvesB[0].PointAtEnd,
                        curvesT[0].PointAtEnd,
                        curvesT[0].PointAtStart,
                        curvesB[0].PointAtStart
                    };
                    var window = new Polyline(windowPoints);
                    var mesh = Mesh.CreateFromClosedPolyline(window);
                    mesh.Translate(moveOffFacade); //make sure preview always in front of window
                    var windowBrep = Brep.CreateFromMesh(mesh, true);
                    mesh.Dispose();
                    yield return windowBrep;
                }
            }
            // This runs only if the caller enumerates past the last storey.
            faceBrep?.Dispose();
        }

        private IEnumerable<Brep> CreateSkylight(BrepFace roof, double wwr)
        {
            // NaN or zero WWR produces no skylight.
            if (double.IsNaN(wwr) || wwr == 0)
            {
                yield break;
            }
            if (!roof.TryGetPlane(out Plane facePlane, Eps))
            {
                yield break;
            }
            Brep skylightBrep = roof.DuplicateFace(true);
            // Scaling about the centre by the square root of wwr scales the area by wwr. For
            // example, wwr 0.25 halves each dimension and leaves a quarter of the roof area.
            Point3d cen = skylightBrep.GetBoundingBox(false).PointAt(.5, .5, .5);
            skylightBrep.Transform(Transform.Scale(cen, Math.Sqrt(wwr)));
            Vector3d moveOffFacade = (facePlane.Normal / facePlane.Normal.Length) * Offset;
            skylightBrep.Translate(moveOffFacade); //make sure preview always in front of window
            yield return skylightBrep;
        }
    }
}

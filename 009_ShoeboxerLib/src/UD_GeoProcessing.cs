/*
 * Static geometry helpers with no shared state. One interpolates a per-vertex value at a point
 * near an environment mesh, one derives a floor-to-floor length from a height, and one slices a
 * Brep envelope into horizontal planar sections at floor steps. HorizontalCut_Brep reads the
 * active Rhino document's tolerance, so a document must be open.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace ShoeboxerLib
{
    public class UD_GeoProcessing
    {
        /// <summary>
        /// sen is indexed by mesh vertex index, so it needs one entry per vertex of EnvMesh.
        /// </summary>
        public static double BarycentricInterpolation(Point3d pt, Mesh EnvMesh, List<SBVertex> sen)
        {
            double valInter = -99;

            // Returns null when no mesh point lies within 0.5 units, which sends the point to the
            // nearest-vertex branch.
            MeshPoint env = EnvMesh.ClosestMeshPoint(pt, 0.5);

            if (env != null) //on mesh
            {
                // Each face corner's value is weighted by its barycentric parameter in T. On a
                // triangle face D repeats C and T[3] is zero. Negative terms are clamped to zero
                // before the sum.
                double valA = sen[EnvMesh.Faces[env.FaceIndex].A].radValue * env.T[0];
                double valB = sen[EnvMesh.Faces[env.FaceIndex].B].radValue * env.T[1];
                double valC = sen[EnvMesh.Faces[env.FaceIndex].C].radValue * env.T[2];
                double valD = sen[EnvMesh.Faces[env.FaceIndex].D].radValue * env.T[3];

                if (valA < 0.0)
                    valA = 0.0;
                if (valB < 0.0)
                    valB = 0.0;
                if (valC < 0.0)
                    valC = 0.0;
                if (valD < 0.0)
                    valD = 0.0;

                valInter = valA + valB + valC + valD;
            }

            else //not on mesh. It cannot be inside because sun does not go  through mesh.
            {
                // Scans every vertex; on equal distances the first vertex found wins.
                double mindist = double.MaxValue;
                int nearest = 0;
                for (int i = 0; i < EnvMesh.Vertices.Count; i++)
                {
                    if (mindist > pt.DistanceTo(EnvMesh.Vertices[i]))
                    {
                        mindist = pt.DistanceTo(EnvMesh.Vertices[i]);
                        nearest = i;
                    }
                }
                valInter = sen[nearest].radValue; //if not on point we need to find closest.
            }


            return valInter;

        }

        public static double getRealLen(double h, double floor2floor, bool strict)
        {


            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so 6.5
            // gives 6 and 7.5 gives 8.
            int floors = Convert.ToInt32((h / floor2floor));
            double len = 0.0;



            if (strict)
            {
                len = floor2floor;
            }


            else
            {
                // For example, h 11 and floor2floor 3 give 4 floors and 2.75, below 3, so 11 / 3 =
                // 3.67. A height below one floor gives h itself.
                len = h / Math.Max(floors, 1);
                if (floor2floor > len && floors > 1)
                    len = h / (floors - 1);

            }

            return len;
        }

        public static List<Brep> HorizontalCut_Brep(Brep _Envelope, double _floor2floor, double workplaneheight)
        {
            double HighZ = _Envelope.GetBoundingBox(true).Max.Z;
            double LowZ = _Envelope.GetBoundingBox(true).Min.Z;
            double height = HighZ - LowZ;
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 2.1;

            List<Curve> intersectionresults = new List<Curve>();

            List<Brep> breps = new List<Brep>();

            Vector3d xyPlane = Vector3d.ZAxis;
            xyPlane.Unitize();

            // Cut heights are measured from the bounding-box bottom: workplaneheight first, then
            // one floor2floor step at a time while below the box height.
            for (double i = workplaneheight; i < height; i = i + _floor2floor)
            {
                Point3d origin = _Envelope.GetBoundingBox(true).Min + xyPlane * i;
                Plane cutPlane = new Plane(origin, xyPlane);

                Curve[] icurves;
                Point3d[] ipts;
                bool succesBrepCurve = Intersection.BrepPlane(_Envelope, cutPlane, 0.00001, out icurves, out ipts);

                if (succesBrepCurve && icurves.Length > 0)
                {


                    var jCurve = Curve.JoinCurves(icurves);
                    var planarBreps = Brep.CreatePlanarBreps(jCurve, tol);
                    foreach (var brep in planarBreps)
                    {
                        // Sections are horizontal, so the first vertex gives the cut height, and
                        // subtracting workplaneheight gives the floor level. A section is kept
                        // only when a full floor height, less 0.001, fits above that level. With
                        // bottom 0, top 11, workplane 0.8 and floor2floor 3, the cut at 9.8 gives
                        // 11 - 9 = 2 and is dropped.
                        if ((_Envelope.GetBoundingBox(true).Max.Z - (brep.DuplicateVertices()[0].Z - workplaneheight)) >= _floor2floor - 0.001)
                            breps.Add(brep);
                    }

                }
            }

            return breps;
        }
    }
}

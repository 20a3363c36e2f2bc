/*
 * Turns Rhino meshes and Breps into analysis inputs and colours meshes by their results.
 * genFaceSensors, genFaceSensorsNormals and genFaceSensorPoints derive one sample per mesh face
 * from the face normals and the vertex-average centres. OutdoorArea instead meshes a terrain Brep
 * and places one sensor per mesh vertex. The ColorMesh and ColorTexMesh methods write per-vertex
 * values into both the vertex colours and the texture U coordinate, which is indexed by vertex.
 * HorizontalCut_Brep slices an envelope into planar floor sections, and getRealLen gives an evenly
 * divided storey height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace UrbanDaylightLib
{
    public class UD_GeoProcessing
    {
      /// <summary>
      /// Builds one Sensor per face. Its normal is the face normal made unit length, its node is
      /// the average of the face's three or four vertices, and its area is the summed area of
      /// triangle A-B-C plus, for quads, triangle A-C-D. Face normals are read by face index, so
      /// they must already be computed for every face.
      /// </summary>
      public static Sensor[] genFaceSensors(Mesh m)
            {
            Sensor[] sl = new Sensor[m.Faces.Count];
            for (int i = 0; i < m.Faces.Count; i++)
                {
                sl[i] = new Sensor();
                sl[i].normal = ((Vector3d)(m.FaceNormals[i]));
                sl[i].normal.Unitize();

                //gen nodes

                if (m.Faces[i].IsTriangle)
                    {
                    Point3d A = ((Point3d)(m.Vertices[m.Faces[i].A]));
                    Point3d B = ((Point3d)(m.Vertices[m.Faces[i].B]));
                    Point3d C = ((Point3d)(m.Vertices[m.Faces[i].C]));
                    Point3d ptA = (A + B + C) / 3;
                    sl[i].node = ptA;
                    }
                else
                    {
                    Point3d A = ((Point3d)(m.Vertices[m.Faces[i].A]));
                    Point3d B = ((Point3d)(m.Vertices[m.Faces[i].B]));
                    Point3d C = ((Point3d)(m.Vertices[m.Faces[i].C]));
                    Point3d D = ((Point3d)(m.Vertices[m.Faces[i].D]));
                    Point3d ptA = (A + B + C + D) / 4;
                    sl[i].node = ptA;

                    }

                //gen area
                m.Faces.GetFace(i);
                // Half the length of the cross product of two edges from corner A is the area of
                // triangle A-B-C. For a right triangle with legs 1 and 1 this gives 0.5.
                Vector3d planeNormal = new Point3d(m.Vertices[m.Faces[i].B]) - new Point3d(m.Vertices[m.Faces[i].A]);
                Vector3d planeOther = new Point3d(m.Vertices[m.Faces[i].C]) - new Point3d(m.Vertices[m.Faces[i].A]);
                double cornerArea = 0.5 * Vector3d.CrossProduct(planeNormal, planeOther).Length;
                // A quad adds the second triangle A-C-D, spanned by the A-C diagonal and the A-D
                // edge.
                if (m.Faces[i].IsQuad)
                    {
                    Vector3d a = new Point3d(m.Vertices[m.Faces[i].D]) - new Point3d(m.Vertices[m.Faces[i].A]);
                    cornerArea += (0.5 * Vector3d.CrossProduct(planeOther, a).Length);
                    }
                    sl[i].area = cornerArea;
                }
            return sl;
            }

       
        /// <summary>
        /// Copies each face normal as a unit vector. The length follows FaceNormals.Count, so it
        /// matches the face count only once face normals have been computed.
        /// </summary>
        public static Vector3d[] genFaceSensorsNormals(Mesh m)
            {
            Vector3d[] sl = new Vector3d[m.FaceNormals.Count];
            for (int i = 0; i < m.FaceNormals.Count; i++)
                {
                sl[i] = ((Vector3d)(m.FaceNormals[i]));
                sl[i].Unitize();
                }
            return sl;
            }
        /// <summary>
        /// Places one point per face at its vertex average, moved by offset along v[i]. v is read
        /// by face index and needs one entry per face, such as the array from
        /// genFaceSensorsNormals. With a unit normal and offset 0.1 the point sits 0.1 units off
        /// the face, and a negative offset moves it to the other side.
        /// </summary>
        public static Point3d[] genFaceSensorPoints(Mesh m, Vector3d[] v, double offset)
            {
            Point3d[] sl = new Point3d[m.Faces.Count];
            for (int i = 0; i < m.Faces.Count; i++)
                {
                if (m.Faces[i].IsTriangle)
                    {
                    Point3d A = ((Point3d)(m.Vertices[m.Faces[i].A]));
                    Point3d B = ((Point3d)(m.Vertices[m.Faces[i].B]));
                    Point3d C = ((Point3d)(m.Vertices[m.Faces[i].C]));
                    Point3d ptA = (A + B + C) / 3;
                    ptA = ptA + (v[i] * offset);
                    sl[i] = ptA;
                    }
                else
                    {
                    Point3d A = ((Point3d)(m.Vertices[m.Faces[i].A]));
                    Point3d B = ((Point3d)(m.Vertices[m.Faces[i].B]));
                    Point3d C = ((Point3d)(m.Vertices[m.Faces[i].C]));
                    Point3d D = ((Point3d)(m.Vertices[m.Faces[i].D]));
                    // For a quad the plain average of the four corners is used. It differs from
                    // the area centroid when the quad is not a parallelogram.
                    Point3d ptA = (A + B + C + D) / 4;
                    ptA = ptA + (v[i] * offset);
                    sl[i] = ptA;
                    }
                }
            return sl;
            }

        /// <summary>
        /// Finds the point on EnvMesh nearest pt, searching only within 0.5 units. It returns the
        /// value stored for that face at column _idx, so VertexRadValues is indexed by face first.
        /// </summary>
        public static int FaceValueLookup(Point3d pt, Mesh EnvMesh, int[][] VertexRadValues, int _idx)
            {
            MeshPoint CP = EnvMesh.ClosestMeshPoint(pt, 0.5);
            return VertexRadValues[CP.FaceIndex][_idx];
            }

        /// <summary>
        /// Colours vertices from per-face results, scaled by a caller-given maximum. Each vertex
        /// first gets the area-weighted mean of the results of its faces, built as running sums in
        /// the texture coordinates: U collects area times result and V collects area. A vertex
        /// shared by a face of area 2 with result 10 and a face of area 1 with result 4 ends with U
        /// 24 and V 3, so its mean is 8.
        /// </summary>
        public static void ColorMeshFaces2(Mesh m, double[] results, double maxval)
            {
            //clear underlining vertex color set
            for (int i = 0; i < m.Vertices.Count; i++)
                {
                // Zeroing every coordinate first makes the sums start from nothing on each call.
                m.TextureCoordinates.SetTextureCoordinate(i, 0.0f, 0.0f);
                }
            for (int i = 0; i < m.Faces.Count; i++)
                {
                m.Faces.GetFace(i);
                Vector3d fnhv = new Point3d(m.Vertices[m.Faces[i].B]) - new Point3d(m.Vertices[m.Faces[i].A]);
                Vector3d fnhh = new Point3d(m.Vertices[m.Faces[i].C]) - new Point3d(m.Vertices[m.Faces[i].A]);
                double cornerFaceArea = 0.5 * Vector3d.CrossProduct(fnhv, fnhh).Length;
                if (m.Faces[i].IsQuad)
                    {
                    Vector3d fnhD = new Point3d(m.Vertices[m.Faces[i].D]) - new Point3d(m.Vertices[m.Faces[i].A]);
                    cornerFaceArea += (0.5 * Vector3d.CrossProduct(fnhh, fnhD).Length);
                    }
                // Each corner of the face receives the same area-weighted contribution, and
                // results is read by face index.
                m.TextureCoordinates[m.Faces[i].A] = new Point2f(m.TextureCoordinates[m.Faces[i].A].X + (float)(cornerFaceArea * results[i]), m.TextureCoordinates[m.Faces[i].A].Y + (float)cornerFaceArea);
                m.TextureCoordinates[m.Faces[i].B] = new Point2f(m.TextureCoordinates[m.Faces[i].B].X + (float)(cornerFaceArea * results[i]), m.TextureCoordinates[m.Faces[i].B].Y + (float)cornerFaceArea);
                m.TextureCoordinates[m.Faces[i].C] = new Point2f(m.TextureCoordinates[m.Faces[i].C].X + (float)(cornerFaceArea * results[i]), m.TextureCoordinates[m.Faces[i].C].Y + (float)cornerFaceArea);
                if (m.Faces[i].IsQuad)
                    {
                    m.TextureCoordinates[m.Faces[i].D] = new Point2f(m.TextureCoordinates[m.Faces[i].D].X + (float)(cornerFaceArea * results[i]), m.TextureCoordinates[m.Faces[i].D].Y + (float)cornerFaceArea);
                    }
                }

            float maxTexVal = 0;
            for (int i = 0; i < m.Vertices.Count; i++)
                {

                // Vertices used by no face keep V at 0 and are skipped here, so their value stays
                // 0.
                if (m.TextureCoordinates[i].Y != 0.0f)
                    {
                    m.TextureCoordinates[i] = new Point2f(m.TextureCoordinates[i].X / m.TextureCoordinates[i].Y, 0.5f);
                    }
                if (maxTexVal < m.TextureCoordinates[i].X)
                    {
                    maxTexVal = m.TextureCoordinates[i].X;
                    }
                }
            // The factor becomes 1/maxval whenever any mean is positive. If none is, the factor
            // stays 0 and every vertex maps to 0. With maxval 16, the mean 8 above maps to 0.5.
            if (maxTexVal != 0)
                {
                maxTexVal = (1.0f) / (float)maxval;
                }
            for (int i = 0; i < m.Vertices.Count; i++)
                {
                m.TextureCoordinates[i] = new Point2f((maxTexVal) * (m.TextureCoordinates[i].X), 0.5f);
                double clrVal = m.TextureCoordinates[i].X;
                // Clamping to 0..1 puts negative values at the low colour and values above the
                // maximum at the high colour. Texture U keeps the unclamped scaled value.
                if (clrVal < 0.0)
                    {
                    clrVal = 0.0;
                    }
                else if (clrVal > 1.0)
                    {
                    clrVal = 1.0;
                    }
                // The clamped fraction is passed to GetTriColour with blue, yellow and red as its
                // three colours.
                System.Drawing.Color playClr = UD_Color.GetTriColour(clrVal, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED);
                m.VertexColors.SetColor(i, playClr);
                }

            }


        /// <summary>
        /// Uses the same area-weighted colouring as the overload above, but scales by the largest
        /// vertex mean, so the highest vertex gets 1. Means of 2, 5 and 8 map to 0.25, 0.625 and 1.
        /// </summary>
        public static void ColorMeshFaces2(Mesh m, double[] results )
            {
            // Default value of maxVal is max one  
            //clear underlining vertex color set
            for (int i = 0; i < m.Vertices.Count; i++)
                {
                m.TextureCoordinates.SetTextureCoordinate(i, 0.0f, 0.0f);
                }
            for (int i = 0; i < m.Faces.Count; i++)
                {
                m.Faces.GetFace(i);
                Vector3d fnhv = new Point3d(m.Vertices[m.Faces[i].B]) - new Point3d(m.Vertices[m.Faces[i].A]);
                Vector3d fnhh = new Point3d(m.Vertices[m.Faces[i].C]) - new Point3d(m.Vertices[m.Faces[i].A]);
                double cornerFaceArea = 0.5 * Vector3d.CrossProduct(fnhv, fnhh).Length;
                if (m.Faces[i].IsQuad)
                    {
                    Vector3d fnhD = new Point3d(m.Vertices[m.Faces[i].D]) - new Point3d(m.Vertices[m.Faces[i].A]);
                    cornerFaceArea += (0.5 * Vector3d.CrossProduct(fnhh, fnhD).Length);
                    }
                m.TextureCoordinates[m.Faces[i].A] = new Point2f(m.TextureCoordinates[m.Faces[i].A].X + (float)(cornerFaceArea * results[i]), m.TextureCoordinates[m.Faces[i].A].Y + (float)cornerFaceArea);
                m.TextureCoordinates[m.Faces[i].B] = new Point2f(m.TextureCoordinates[m.Faces[i].B].X + (float)(cornerFaceArea * results[i]), m.TextureCoordinates[m.Faces[i].B].Y + (float)cornerFaceArea);
                m.TextureCoordinates[m.Faces[i].C] = new Point2f(m.TextureCoordinates[m.Faces[i].C].X + (float)(cornerFaceArea * results[i]), m.TextureCoordinates[m.Faces[i].C].Y + (float)cornerFaceArea);
                if (m.Faces[i].IsQuad)
                    {
                    m.TextureCoordinates[m.Faces[i].D] = new Point2f(m.TextureCoordinates[m.Faces[i].D].X + (float)(cornerFaceArea * results[i]), m.TextureCoordinates[m.Faces[i].D].Y + (float)cornerFaceArea);
                    }
                }

            float maxTexVal = 0;
            for (int i = 0; i < m.Vertices.Count; i++)
                {

                if (m.TextureCoordinates[i].Y != 0.0f)
                    {
                    m.TextureCoordinates[i] = new Point2f(m.TextureCoordinates[i].X / m.TextureCoordinates[i].Y, 0.5f);
                    }
                if (maxTexVal < m.TextureCoordinates[i].X)
                    {
                    maxTexVal = m.TextureCoordinates[i].X;
                    }
                }
            // When no mean is positive the factor stays 0, so no division by zero happens and all
            // vertices map to 0.
            if (maxTexVal != 0)
                {
                maxTexVal = (1.0f) / maxTexVal;
                }
            for (int i = 0; i < m.Vertices.Count; i++)
                {
                m.TextureCoordinates[i] = new Point2f((maxTexVal) * (m.TextureCoordinates[i].X), 0.5f);
                double clrVal = m.TextureCoordinates[i].X;
                if (clrVal < 0.0)
                    {
                    clrVal = 0.0;
                    }
                else if (clrVal > 1.0)
                    {
                    clrVal = 1.0;
                    }
                System.Drawing.Color playClr = UD_Color.GetTriColour(clrVal, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED);
                m.VertexColors.SetColor(i, playClr);
                }

            }


        /// <summary>
        /// Colours each vertex from results[i]/maxval, clamped to 0..1, using the caller's three
        /// colours, and stores the same fraction as texture U. results is read by vertex index. A
        /// maxval of zero or less makes every vertex 0. With maxval 8, a result of 6 gives 0.75 and
        /// a result of 12 is clamped to 1.
        /// </summary>
        public static void ColorTexMeshVertexNormInpt(Mesh m, int[] results, int maxval, System.Drawing.Color low, System.Drawing.Color mid, System.Drawing.Color hi)
            {

            for (int i = 0; i < m.Vertices.Count; i++)
                {
                double clrVal = 0;
                if (maxval > 0)
                    {
                    clrVal = ((double)results[i]) / ((double)maxval);
                    }
                if (clrVal < 0.0)
                    {
                    clrVal = 0.0;
                    }
                else if (clrVal > 1.0)
                    {
                    clrVal = 1.0;
                    }
                System.Drawing.Color playClr = UD_Color.GetTriColour(clrVal, low, mid, hi);
                m.VertexColors.SetColor(i, playClr);
                m.TextureCoordinates[i] = new Point2f((float)clrVal, 0.5f);
                }
            }

        /// <summary>
        /// Colours vertices in six bands. results[i]/max is clamped to 0..1 and snapped to a
        /// multiple of 0.2, and that band value drives both the colour and texture U. The colours
        /// are fixed cyan, yellow and magenta.
        /// </summary>
        public static void ColorTexMeshVertexISOLINE20(Mesh m, double max, double[] results, System.Drawing.Color low, System.Drawing.Color hi)
            {


            double userMax = max;

            //Color based on the ratio of single vertex / ummax
            for (int i = 0; i < m.Vertices.Count; i++)
                {

                double clrVal = 0;
                clrVal = results[i] / ((double)userMax);
                if (clrVal < 0.0)
                    {
                    clrVal = 0.0;
                    }
                else if (clrVal > 1.0)
                    {
                    clrVal = 1.0;
                    }

                // Convert.ToInt32 rounds to nearest with ties to even. A ratio of 0.37 gives 1.85,
                // then 2, then 0.4; a ratio of 0.5 gives 2.5, then 2, then 0.4.
                clrVal *= 5;
                clrVal = Convert.ToInt32(clrVal);
                clrVal /= 5;

                System.Drawing.Color playClr = UD_Color.GetTriColour(clrVal, System.Drawing.Color.Cyan, System.Drawing.Color.Yellow, System.Drawing.Color.Magenta);


                m.VertexColors.SetColor(i, playClr);
                m.TextureCoordinates[i] = new Point2f((float)clrVal, 0.5f);
                }
            }

        /// <summary>
        /// Returns the largest absolute value in dl, or Int32.MinValue for an empty array; for {-7,
        /// 3} the result is 7. Math.Abs throws OverflowException on Int32.MinValue, so dl must not
        /// contain that value.
        /// </summary>
        public static int GetAbsMax(int[] dl)
            {
            int absmaximo = Int32.MinValue;
            for (int i = 0; i < dl.Length; i++)
                {
                if (absmaximo < Math.Abs(dl[i]))
                    {
                    absmaximo = Math.Abs(dl[i]);
                    }
                }
            return absmaximo;
            }
        /// <summary>
        /// Returns the storey height used to divide h. strict keeps floor2floor as given. Otherwise
        /// h is split into nl equal storeys, with nl = h/floor2floor rounded to even on .5, and one
        /// storey is dropped if that makes them lower than floor2floor. With h 10 and floor2floor 3
        /// this gives 3.33; with h 11 it gives 11/4 = 2.75, which is below 3, so the result is 11/3
        /// = 3.67. A height below one storey gives h itself.
        /// </summary>
        public static double getRealLen(double h, double floor2floor, bool strict)
            {
            int nl = Convert.ToInt32(h / floor2floor);
            double fntfl = 0.0;
            if (strict)
                {
                fntfl = floor2floor;
                }
            else
                {
                fntfl = h / Math.Max(nl, 1);
                // The nl > 1 test keeps the dropped-storey case from dividing by zero.
                if (floor2floor > fntfl && nl > 1)
                    {
                    fntfl = h / (nl - 1);
                    }
                }
            return fntfl;
            }
        /// <summary>
        /// Cuts the envelope with horizontal planes at workplaneheight, then every _floor2floor
        /// above it, measured up from the bounding-box bottom and stopping below the total height.
        /// Each cut is intersected at 0.00001, joined, and filled into planar Breps at tolerance. A
        /// section is kept only when its first vertex lies more than 2.0 units below the envelope's
        /// top. For an envelope spanning z 0 to 10 with workplaneheight 0.8 and _floor2floor 3,
        /// cuts fall at 0.8, 3.8, 6.8 and 9.8, and the last is dropped as only 0.2 below the top.
        /// </summary>
        public static List<Brep> HorizontalCut_Brep(Brep _Envelope, double _floor2floor, double workplaneheight, double tolerance)
            {
            List<Curve> interSections = new List<Curve>();
            List<Brep> secBrep = new List<Brep>();

            double height = _Envelope.GetBoundingBox(true).Max.Z - _Envelope.GetBoundingBox(true).Min.Z;
            Vector3d cutDir = Vector3d.ZAxis;
            cutDir.Unitize();

            for (double iH = workplaneheight; iH < height; iH += _floor2floor)
                {
                // Offsets are taken from the bounding-box minimum corner, so the heights are
                // relative to the envelope's base and not to the world origin.
                Point3d cutPt = _Envelope.GetBoundingBox(true).Min + cutDir * iH;
                Plane cutPl = new Plane(cutPt, cutDir);

                Curve[] crvs;
                Point3d[] interpts;

                if (Intersection.BrepPlane(_Envelope, cutPl, 0.00001, out crvs, out interpts))
                    {
                    if (crvs.Length != 0)
                        {
                        // CreatePlanarBreps returns an array, and each Brep in it is tested on its
                        // own.
                        foreach (Brep sec in Brep.CreatePlanarBreps(Curve.JoinCurves(crvs), tolerance))
                            {
                            if (_Envelope.GetBoundingBox(true).Max.Z - sec.DuplicateVertices()[0].Z > 2.0)
                                {
                                secBrep.Add(sec);
                                }
                            }
                        }
                    }
                // The raw intersection curves are disposed on each pass after the sections have
                // been built from them.
                foreach (Curve crv in crvs)
                    {
                    crv.Dispose();
                    }
                }
            return secBrep;
            }

        #region outdoor spaces
        /// <summary>
        /// Holds a terrain Brep, the mesh built from it and one sensor per mesh vertex, all filled
        /// by the constructor.
        /// </summary>
        public class OutdoorArea
            {
            public List<Sensor> terrain_sensors;
            public Brep Terrain;
            public Mesh TerrainMesh;

            public OutdoorArea(int _Index, Brep _Terrain, double MeshResolution, double SensorOffset)
                {
                Terrain = _Terrain;
                TerrainMesh = new Mesh();
                terrain_sensors = new List<Sensor>();

                // Setting both edge limits to MeshResolution asks for roughly uniform edges.
                // Disabling SimplePlanes keeps planar faces subdivided instead of meshed as a few
                // large faces.
                MeshingParameters mp = new MeshingParameters();

                mp.SimplePlanes = false;

                mp.MaximumEdgeLength = MeshResolution;
                mp.MinimumEdgeLength = MeshResolution;


                // Each mesh returned for the Brep is appended into the single TerrainMesh, so
                // sensor order follows the appended vertex order.
                foreach (Mesh planarTM in Mesh.CreateFromBrep(_Terrain, mp))
                    {
                    TerrainMesh.Append(planarTM);
                    }


                // Vertex normals must exist before the loop, because each sensor is pushed off its
                // vertex along that vertex's normal by SensorOffset.
                TerrainMesh.FaceNormals.ComputeFaceNormals();
                TerrainMesh.Normals.ComputeNormals();

                for (int i = 0; i < TerrainMesh.Vertices.Count; i++)
                    {
                    Sensor curSen = new Sensor();
                    Point3d vertex = (Point3d)TerrainMesh.Vertices[i];
                    Vector3d normal = (Vector3d)TerrainMesh.Normals[i];

                    vertex += (normal * SensorOffset);

                    curSen.node = vertex;
                    curSen.normal = normal;
                    terrain_sensors.Add(curSen);
                    }
                }
            }

        #endregion
        }
    }

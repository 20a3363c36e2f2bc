/*
 * Computes direct sun exposure in hours for each face of a set of analysis meshes by casting rays
 * toward the sun. SolveInstance reads meshes, ambient Breps and a location string, then parses the
 * string into named numbers. It merges all ambient geometry into one mesh and builds sun direction
 * vectors for sampled hours of one day. From each face it shoots one ray per sun vector and adds
 * incr hours for each ray that is not blocked. It converts the face totals to vertex values,
 * colors each input mesh with them, and outputs the meshes, vertex hours and sun vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Security.Permissions;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper.Kernel.Data;

using GH_IO.Serialization;

using Rhino.Geometry;
using Rhino;
using Rhino.Display;


using UrbanDaylightLib;

namespace UrbanDaylight
{
    public class UD3_HourCounter : GH_Component
    {

        #region Fields
        public UrbanDaylightLib.OutForm SimConsoleForm;
        public SimulationParametersInput inputForm;
        public Thread theThread;
        public Thread pbupdate;
        #endregion
        public UD3_HourCounter()
            : base("Direct Solar Exposure", "Direct Solar Exposure in Hours [Ray Intersect Method - Local weather not included]", "...", "UD", "Outdoor")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Analysis Mesh", "MESH", "...", GH_ParamAccess.list);
            pManager.AddBrepParameter("Ambient Geometry", "AMB", "...", GH_ParamAccess.list);
            // The LOC value is read as a string and parsed below into comma-separated name:value
            // pairs. The keys mth, day, tzone, lat, long, incr, maxh, starth and stoph are all
            // looked up later, so leaving any out stops the solve with a KeyNotFoundException.
            pManager.AddGenericParameter("Input string \"mth:00 , day:00 , tzone:00 , lat: 00, long:00 , incr:00 , maxh:00, starth:00 , stoph:00\" ", "LOC", "...", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("MESH", "MESH", "floor geometry");
            pManager.Register_GenericParam("HOURS", "VHOURS", "counted hours at mesh vertex");
            pManager.Register_GenericParam("SUNVEC", "SUNVEC", "node values [MLux]");
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Mesh
            List<Mesh> mesLst = new List<Mesh> { };
            if (!DA.GetDataList(0, mesLst))
            {
                return;
            }

            //Ambient
            List<Brep> ambLst = new List<Brep> { };
            if (!DA.GetDataList(1, ambLst))
            {
                return;
            }

            //Location
            string strLoc = "";
            if (!DA.GetData(2, ref strLoc))
            {
                return;
            }

            //@ Decoding the inputs mth:00 , day:12 , tzone: 10 , lat:30.27, long:120.1 , incr:1 , maxh:17
            Dictionary<string, double> locDict = new Dictionary<string, double>();
            // Each piece such as " lat: 30.27" splits on ':' into a trimmed, lowercased key
            // ("lat") and a parsed number (30.27). A repeated key makes Dictionary.Add throw, and
            // a piece with no ':' fails at b[1].
            foreach (string a in strLoc.Split(','))
            {
                string[] b = a.Split(':');
                string name = b[0].Trim().ToLower();
                double val = double.Parse(b[1].Trim());
                locDict.Add(name, val);
            }

            //create empty mesh
            Mesh ambAllmesh = new Mesh();
            // All ambient Breps are meshed and appended into the single mesh ambAllmesh, so each
            // ray needs only one intersection test against the surroundings.
            MeshingParameters mshpm = new MeshingParameters();
            mshpm.SimplePlanes = true;
            mshpm.MaximumEdgeLength = 0;
            mshpm.MinimumEdgeLength = 0;
            for (int i = 0; i < ambLst.Count; i++)
            {
                Mesh[] temp0 = Mesh.CreateFromBrep(ambLst[i], mshpm);
                for (int j = 0; j < temp0.Length; j++)
                {
                    ambAllmesh.Append(temp0[j]);
                }
            }

            //@ Solar Vector Calculation
            double radi = 2000; //sun light radius
            double mth = locDict["mth"];
            double day = locDict["day"];
            double tzone = locDict["tzone"];
            double lat = locDict["lat"];
            double lng = locDict["long"];
            UD_SolarCalc.UD_SolarClac SC = new UD_SolarCalc.UD_SolarClac();
            List<Vector3d> vec1_3d = new List<Vector3d>();

            //Filter the time of the day when there is the sun
            List<double> hour_filtered = new List<double>();

            double thr = locDict["starth"];
            double interval = locDict["incr"];
            double maxh = locDict["maxh"];
            // Sample hours run from starth up to but not including stoph, in steps of incr. With
            // starth 6, stoph 9 and incr 1, the hours are 6, 7 and 8.
            while (thr < locDict["stoph"])
            {
                hour_filtered.Add(thr);
                thr += interval;
            }

            //Calculation of Solar Vectors
            for (int i = 0; i < hour_filtered.Count; i++)
            {
                double hr = hour_filtered[i];
                double solalt = SC.solarelevation(lat, lng, radi, mth, day, hr, 1, 1, tzone, 1);
                double solaz = SC.solarazimuth(lat, lng, radi, mth, day, hr, 1, 1, tzone, 1);
                // Only sun positions more than 8 degrees above the horizon yield a vector. Lower
                // hours are dropped, so they add no exposure to any face.
                if (solalt > 8)
                {
                    // The direction starts along +Y and is tilted up about X by the altitude. It
                    // is then turned about Z by 360 minus the azimuth, which equals a clockwise
                    // turn by the azimuth seen from above, giving a unit vector toward the sun.
                    Vector3d v1 = new Vector3d(0, 1, 0);
                    v1.Rotate(SC.deg2rad(solalt), Vector3d.XAxis);
                    v1.Rotate(SC.deg2rad(360 - solaz), Vector3d.ZAxis);
                    v1.Unitize();
                    vec1_3d.Add(v1);
                }
            }

            List<Mesh> MESH = new List<Mesh>();
            DataTree<double> TC_HOURS = new DataTree<double>();
            DataTree<double> TC_HOURS_VERTEX = new DataTree<double>();
            DataTree<Point3d> ORG_PT = new DataTree<Point3d>();

            for (int k = 0; k < mesLst.Count; k++)
            {
                //Mesh face normals
                List<Point3d> ptray = new List<Point3d> { };
                // Face normals are recomputed so that FaceNormals[i] below lines up with face i.
                mesLst[k].FaceNormals.ComputeFaceNormals();
                // Each ray origin is the face centroid, the mean of 3 or 4 vertices, pushed 0.01
                // units out along the unit face normal. This keeps the start point just off the
                // surface, so ambient geometry lying in the face's own plane is not hit at the
                // very start of the ray.
                for (int i = 0; i < (mesLst[k].Faces.Count); i++)
                {
                    Point3d ptray_0 = Point3d.Origin;
                    ptray_0 += mesLst[k].Vertices[mesLst[k].Faces[i].A];
                    ptray_0 += mesLst[k].Vertices[mesLst[k].Faces[i].B];
                    ptray_0 += mesLst[k].Vertices[mesLst[k].Faces[i].C];

                    if (mesLst[k].Faces[i].IsQuad)
                    {
                        ptray_0 += mesLst[k].Vertices[mesLst[k].Faces[i].D];
                        ptray_0 /= 4;
                    }
                    else
                    {
                        ptray_0 /= 3;
                    };
                    Vector3d nrmlvec = (Vector3d)mesLst[k].FaceNormals[i];
                    nrmlvec.Unitize();
                    ptray.Add(ptray_0 + (nrmlvec * 0.01));

                }

                //Shoot a ray.
                double[] array6 = new double[ptray.Count];
                for (int i = 0; i < ptray.Count; i++)
                {
                    for (int j = 0; j < vec1_3d.Count; j++)
                    {
                        Ray3d ray3d1 = new Ray3d(ptray[i], vec1_3d[j]);
                        // MeshRay returns a negative parameter when the ray misses, and each
                        // unblocked sun vector adds incr hours to the face. With incr 0.5 and 4 of
                        // 10 vectors unblocked, the face scores 2.0.
                        if (Rhino.Geometry.Intersect.Intersection.MeshRay(ambAllmesh, ray3d1) < 0)
                        {
                            array6[i] += interval;
                        }
                    }
                }

                //Convert Face to Vertex Color
                double[] VhMesh = MeshFaceVertexConversion.faceCentroid2vertex(mesLst[k], array6);

                // Each analysis mesh gets its own branch {k} in the data trees.
                TC_HOURS_VERTEX.AddRange(VhMesh, new GH_Path(k));
                TC_HOURS.AddRange(array6, new GH_Path(k));
                ORG_PT.AddRange(ptray, new GH_Path(k));

                // The input mesh is colored in place from the vertex hours, with maxh passed as
                // the range limit and Magenta and Cyan as the two colors. That same mesh object is
                // then output.
                UD_GeoProcessing.ColorTexMeshVertexISOLINE20(mesLst[k], maxh, VhMesh, Color.Magenta, Color.Cyan);
                MESH.Add(mesLst[k]);

            }

            DA.SetDataList(0, MESH);
            DA.SetDataTree(1, TC_HOURS_VERTEX);
            // SUNVEC receives the sun direction vectors, one per sampled hour above the altitude
            // cutoff.
            DA.SetDataList(2, vec1_3d);


        }




        public override bool Write(GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            return base.Read(reader);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("699C378F-AFBF-497F-984C-063041A773E7"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and acces them like this:
                return Properties.Resources.hcnt;
            }
        }




    }
}

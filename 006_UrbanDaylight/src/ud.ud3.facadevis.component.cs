/*
 * Shows the window-to-wall ratio stored on each facade sensor of the incoming Buildings, without
 * changing them. For every sensor it builds a vertical quad at the sensor node, one floor-to-floor
 * distance tall. It colours all four vertices from the WWR clamped to 0..1 and appends the quad to
 * one mesh per building. The field dla picks the colour scheme: the Display button cycles it
 * through 0, 1 and 2, swaps the component image and re-solves, because colours are baked into the
 * mesh during SolveInstance. Besides the meshes it outputs the raw WWR of every sensor and a text
 * count of open and closed patches.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Rhino.Collections;
using UrbanDaylightLib;
using Rhino;
using UrbanDaylight.Properties;

namespace UrbanDaylight
{
    public class UD3_FacadeVis : GH_Component
    {
        /// <summary>
        /// Display mode: 0 is a black-to-white gradient, 1 the UD blue-yellow-red scale and 2 a
        /// white-yellow-green scale. Write does not store it, so a reopened file starts at 0.
        /// </summary>
        int dla = 0;

        UD_UICapsule2 ma;

        /// <summary>
        /// Initializes a new instance of the UD3_FacadeVis class.
        /// </summary>
        public UD3_FacadeVis()
          : base("Facade Visualization", "Facade Visualization", "Display Window to Wall Ratio", "UD", "Facade")
        {
        }

        private void b3_MouseDownEvent(object sender)
        {

            dla++;
            // Wraps after 2, so presses go 0, 1, 2, 0 and so on.
            if (dla > 2)
            {
                dla = 0;
            }
            if (dla == 0)
            {
                ma.ComponentImage = Resources.visfacade;
            }
            if (dla == 1)
            {
                ma.ComponentImage = Resources.visfacadecolor;
            }
            if (dla == 2)
            {
                ma.ComponentImage = Resources.facadevisgrad3;
            }
            // The display is expired so the new image appears, and the solution is expired because
            // vertex colours only change when SolveInstance runs again.
            ma.ExpireDisplay();

            ExpireSolution(true);
        }
        public override void CreateAttributes()
        {
            // The capsule shows the mode's image; its button (b3) cycles the mode.
            ma = new UD_UICapsule2(this) { ComponentImage = Resources.visfacade };
            // Each press on this button runs b3_MouseDownEvent and advances the mode.
            new UD_Button("Display", ma, 2, 2, 96, 18).MouseDownEvent += b3_MouseDownEvent;
            m_attributes = ma;
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building Data Collection", "BLDG", "...", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Facade", "MESH", "...");
            pManager.Register_GenericParam("WWR", "WWR", "...");
            pManager.Register_GenericParam("Text", "SUM", "...");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Building> bldgs = new List<Building>();
            List<GH_ObjectWrapper> dcs = new List<GH_ObjectWrapper>();
            
            // Nothing on BLDG ends the solve with no outputs set.
            if (!DA.GetDataList(0, dcs)) return;
            if (dcs.Count > 0)
            {
                foreach (GH_ObjectWrapper dc in dcs)
                {
                    // A single item that is not a Building aborts the whole solve, leaving all
                    // outputs unset.
                    if (!(dc.Value is Building))
                    {
                        return;
                    }
                    Building building = dc.Value as Building;
                    // The Buildings are used as received, not copied, since this component only
                    // reads them.
                    bldgs.Add(building);
                }
            }

            // variables
            double area = 0;
            // area and closedArea count patches, not square units.
            double closedArea = 0;
            List<Mesh> omsh = new List<Mesh>();
            List<Point3d> pts = new List<Point3d>();
            List<Vector3d> vcs = new List<Vector3d>();
            List<double> patchWWR = new List<double>();

            //loop thru buildings
            foreach (Building b in bldgs)
            {
                Mesh outMesh = new Mesh();
                for (int j = 0; j < b.Floors.Count; j++)
                {
                   
                    for (int i = 0; i < b.Floors[j].af_sensors.Count; i++)
                    {
                        
                        // Offsets in model units: the quad's bottom edge sits 0.85 below the
                        // sensor node, and the quad spans 0.4 sideways, split evenly around the
                        // node.
                        double height = 0.85;
                        double facadeHeight = 0.4;
                        Point3d midpoint = b.Floors[j].af_sensors[i].node;
                        // Crossing the sensor normal with the Z axis gives a horizontal direction
                        // along the facade. For normal (0, -1, 0) it is (-1, 0, 0), so the quad
                        // lies in the wall plane.
                        Vector3d normal = Vector3d.CrossProduct(b.Floors[j].af_sensors[i].normal, Vector3d.ZAxis);
                        vcs.Add(normal);
                        vcs.Add(normal);
                        vcs.Add(normal);
                        vcs.Add(normal);
                        // Example: node Z 10 and F2FDistReal 3 give a bottom edge at 9.15 and a
                        // top edge at 12.15. The offsets below move p1 and p4 by 0.2 one way and
                        // p2 and p3 by 0.2 the other, so the four points go round the rectangle in
                        // order.
                        Point3d p1 = new Point3d(midpoint.X, midpoint.Y, midpoint.Z - height);
                        Point3d p2 = new Point3d(midpoint.X, midpoint.Y, midpoint.Z - height);
                        Point3d p3 = new Point3d(midpoint.X, midpoint.Y, midpoint.Z + b.Floors[j].F2FDistReal - height);
                        Point3d p4 = new Point3d(midpoint.X, midpoint.Y, midpoint.Z + b.Floors[j].F2FDistReal - height);
                        p1 = p1 - (normal * facadeHeight * 0.5);
                        p2 = p2 + (normal * facadeHeight * 0.5);
                        p3 = p3 + (normal * facadeHeight * 0.5);
                        p4 = p4 - (normal * facadeHeight * 0.5);
                        pts.Add(p1);
                        pts.Add(p2);
                        pts.Add(p3);
                        pts.Add(p4);

                        Mesh omesh = new Mesh();
                        omesh.Vertices.Add(p1);
                        omesh.Vertices.Add(p2);
                        omesh.Vertices.Add(p3);
                        omesh.Vertices.Add(p4);
                        // Indices 0 to 3 refer to this one-quad mesh; Append later renumbers them
                        // within outMesh.
                        omesh.Faces.AddFace(0, 1, 2, 3);
                        

                        //Color Surface
                        double wwrbremap = 0;
                        // Clamping to 0..1 affects only the colour; a value such as 1.3 or -0.2
                        // still goes unchanged into the WWR output.
                        wwrbremap = b.Floors[j].af_sensors[i].WWR;
                        if (wwrbremap > 1) { wwrbremap = 1; }
                        if (wwrbremap < 0) { wwrbremap = 0; }

                        patchWWR.Add(b.Floors[j].af_sensors[i].WWR);

                        if (dla == 0)
                        {
                            // Giving all four vertices the same colour makes each patch one flat
                            // colour.
                            omesh.VertexColors.SetColor(0, UD_Color.GetColourFromLinearGradient(wwrbremap, System.Drawing.Color.Black, System.Drawing.Color.White));
                            omesh.VertexColors.SetColor(1, UD_Color.GetColourFromLinearGradient(wwrbremap, System.Drawing.Color.Black, System.Drawing.Color.White));
                            omesh.VertexColors.SetColor(2, UD_Color.GetColourFromLinearGradient(wwrbremap, System.Drawing.Color.Black, System.Drawing.Color.White));
                            omesh.VertexColors.SetColor(3, UD_Color.GetColourFromLinearGradient(wwrbremap, System.Drawing.Color.Black, System.Drawing.Color.White));
                        }

                        if (dla == 1)
                        {
                            omesh.VertexColors.SetColor(0, UD_Color.GetTriColour(wwrbremap, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED));
                            omesh.VertexColors.SetColor(1, UD_Color.GetTriColour(wwrbremap, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED));
                            omesh.VertexColors.SetColor(2, UD_Color.GetTriColour(wwrbremap, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED));
                            omesh.VertexColors.SetColor(3, UD_Color.GetTriColour(wwrbremap, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED));
                        }

                        if (dla == 2)
                        {
                            omesh.VertexColors.SetColor(0, UD_Color.GetTriColour(wwrbremap, System.Drawing.Color.White, System.Drawing.Color.Yellow, System.Drawing.Color.Green));
                            omesh.VertexColors.SetColor(1, UD_Color.GetTriColour(wwrbremap, System.Drawing.Color.White, System.Drawing.Color.Yellow, System.Drawing.Color.Green));
                            omesh.VertexColors.SetColor(2, UD_Color.GetTriColour(wwrbremap, System.Drawing.Color.White, System.Drawing.Color.Yellow, System.Drawing.Color.Green));
                            omesh.VertexColors.SetColor(3, UD_Color.GetTriColour(wwrbremap, System.Drawing.Color.White, System.Drawing.Color.Yellow, System.Drawing.Color.Green));
                        }

                        outMesh.Append(omesh);
                        // A WWR above zero counts as open; zero or negative counts as closed.
                        if (b.Floors[j].af_sensors[i].WWR > 0)
                        {
                            area++;
                        }
                        else
                        {
                            closedArea++;
                        }
                    }
                }
                // Normals are computed once, on the combined mesh, after every patch of the
                // building has been appended.
                outMesh.Normals.ComputeNormals();
                outMesh.Compact();
                // There is one mesh per building, so MESH follows the BLDG input order.
                omsh.Add(outMesh);
            }
            // Both counts are summed over all buildings.
            string WWRtext = "OpenArea: " + area.ToString() + "   ClosedArea: " + closedArea.ToString();


            DA.SetDataList(0, omsh);
            // This list is flat across buildings, floors and sensors, unlike MESH, which has one
            // entry per building.
            DA.SetDataList(1, patchWWR);
            DA.SetData(2, WWRtext);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.facadevis;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("42F5B6AC-0E57-4955-862F-965B0FA4F834"); }
        }

    }
}

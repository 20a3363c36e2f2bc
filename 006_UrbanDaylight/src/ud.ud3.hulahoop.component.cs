/*
 * Sets each facade sensor's window-to-wall ratio from how closely its normal faces a rotated north
 * direction. SolveInstance copies the incoming Buildings. For each sensor, hulahup rotates the Y
 * axis by the DEG input, scores the normal against it on a 0..1 scale and remaps that score
 * linearly onto MIN..MAX. All four inputs are required, and the modified copies are the only
 * output.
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
    public class UD3_HulaHoop : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the UD3_HulaHoop class.
        /// </summary>
        public UD3_HulaHoop()
          : base("Hula Hoop", "Hula Hoop", "Model your facade orientation dependent", "UD", "Facade")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building Data Collection", "BLDG", "...", GH_ParamAccess.list);
            pManager.AddNumberParameter("Rotate North", "DEG", "...", GH_ParamAccess.item);
            pManager.AddNumberParameter("MinVal", "MIN", "...", GH_ParamAccess.item);
            pManager.AddNumberParameter("MaxVal", "MAX", "...", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Buildings", "BLDG", "Data collection of building geometry");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Building> bldgs = new List<Building>();
            List<GH_ObjectWrapper> dcs = new List<GH_ObjectWrapper>();
            
            // Nothing on BLDG ends the solve with no output.
            if (!DA.GetDataList(0, dcs)) return;
            if (dcs.Count > 0)
            {
                foreach (GH_ObjectWrapper dc in dcs)
                {
                    // One item that is not a Building aborts the whole solve without output.
                    if (!(dc.Value is Building))
                    {
                        return;
                    }
                    Building building = dc.Value as Building;
                    // Working on copies keeps the WWR changes from reaching the Buildings held
                    // upstream.
                    bldgs.Add(building.Copy());
                }
            }

            // variables            
            double DEG = 0;
            double MAX = 0;
            double MIN = 0;


            // input data

            if (!DA.GetData(1, ref DEG)) return;
            // A missing DEG, MIN or MAX ends the solve with no output.
            if (!DA.GetData(2, ref MIN)) return;
            if (!DA.GetData(3, ref MAX)) return;


            foreach (Building b in bldgs)
            {
                for (int j = 0; j < b.Floors.Count; j++)
                {

                    for (int i = 0; i < b.Floors[j].af_sensors.Count; i++)
                    {
                        double outWWR = hulahup(b.Floors[j].af_sensors[i].normal, DEG, MAX, MIN);
                        b.Floors[j].af_sensors[i].WWR = outWWR;
                    }
                }
            }
            DA.SetDataList(0, bldgs);
        }

        public double hulahup(Vector3d v, double DEG, double MAX, double MIN)
        {

            // Negating the angle makes the standard counter-clockwise rotation below turn
            // clockwise. Example: DEG 90 becomes -90, with cos 0 and sin -1, so north (0, 1, 0)
            // becomes (1, 0, 0).
            DEG = DEG * -1;

            v.Unitize();
            Vector3d nrth = Vector3d.YAxis;
            double nrthX = nrth.X;
            nrth.X = nrthX * Math.Cos(deg2rad(DEG)) - nrth.Y * Math.Sin(deg2rad(DEG));
            nrth.Y = nrth.Y * Math.Cos(deg2rad(DEG)) + nrthX * Math.Sin(deg2rad(DEG));
            nrth.Unitize();

            // The dot product of unit vectors runs from -1 to 1, and adding 1 then halving maps it
            // to 0..1: facing north gives 1, facing away 0 and side-on 0.5. nrth has no Z, so a
            // normal with a vertical part scores nearer 0.5.
            double dotv = ((v * nrth) + 1) * 0.5;

            // With OldMax 1 and OldMin 0 this reduces to MIN + score * (MAX - MIN). For MIN 0.2
            // and MAX 0.8, a side-on sensor gets 0.5 and a north-facing one 0.8.
            return remap(dotv, 1, 0, MAX, MIN);

        }
        /// <summary>
        /// Linear map from the old range to the new one; values outside the old range extrapolate
        /// past the new ends. Equal OldMax and OldMin make OldRange zero, so the double division
        /// yields an infinite or NaN result.
        /// </summary>
        public double remap(double OldValue, double OldMax, double OldMin, double NewMax, double NewMin)
        {
            double OldRange = OldMax - OldMin;
            double NewRange = NewMax - NewMin;
            double NewValue = ((OldValue - OldMin) * NewRange / OldRange) + NewMin;

            return NewValue;
        }

        public double rad2deg(double angleRad)
        {
            double pi = Math.PI;
            return (180 * angleRad / pi);
        }
        /// <summary>
        /// hulahup uses this to feed degree angles to Math.Cos and Math.Sin, which take radians.
        /// </summary>
        public double deg2rad(double angleDeg)
        {
            double pi = Math.PI;
            return (pi * angleDeg / 180);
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
                return Resources.hula;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("73384895-F9AD-40AC-B5B9-149716662704"); }
        }

    }
}

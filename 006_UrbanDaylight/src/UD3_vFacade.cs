/*
 * Assigns window-to-wall ratios that vary linearly by floor across a list of buildings.
 * SolveInstance copies each incoming Building and reads the TOP and BOT ratios. vFacade then
 * writes one interpolated ratio per floor into every sensor on that floor. The changed copies are
 * output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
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
using Rhino.DocObjects;


using UrbanDaylightLib;

namespace UrbanDaylight
{
    public class UD3_vFacade : GH_Component
    {
        public UD3_vFacade()
            : base("V Facade", "V Facade", "Adjust WWR with a vertical gradient", "UD", "Facade")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building Data Collection", "BLDG", "...", GH_ParamAccess.list);
            pManager.AddNumberParameter("Upper WWR", "TOP", "...", GH_ParamAccess.item);
            pManager.AddNumberParameter("Lower WWR", "BOT", "...", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Buildings", "BLDG", "Data collection of building geometry");
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Building> BLDG = new List<Building>();


            //Building
            List<GH_ObjectWrapper> objLst = new List<GH_ObjectWrapper> { };
            if (!DA.GetDataList(0, objLst))
            {
                return;
            }

            if (objLst.Count > 0)
            {
                foreach (GH_ObjectWrapper a in objLst)
                {
                    // A non-Building item ends the solve with no output.
                    if (a.Value is Building)
                    {
                        Building bldg = a.Value as Building;
                        BLDG.Add(bldg.Copy());
                    }
                    else { return; }

                }
            }

            double TOP = 0;
            double BOT = 0;

            if (!DA.GetData(1, ref TOP))
            {
                return;
            }
            if (!DA.GetData(2, ref BOT))
            {
                return;
            }

            for (int i = 0; i < BLDG.Count; i++)
            {
                // Each building is a copy, so the objects the upstream component produced keep
                // their own window ratios.
                BLDG[i] = vFacade(BLDG[i], TOP, BOT);
            }

            DA.SetDataList(0, BLDG);



        }

        public Building vFacade(Building bldg, double TOP, double BOT)
        {
            double[] vWWR = new double[bldg.Floors.Count];
            // The ratio steps linearly from BOT on floor 0 to TOP on the last floor. Five floors
            // with BOT 0.2 and TOP 0.6 give a step of 0.1, so 0.2, 0.3, 0.4, 0.5 and 0.6. With one
            // floor the step is 0 and that floor gets BOT.
            double WWRinc = bldg.Floors.Count > 1 ? (TOP - BOT) / (bldg.Floors.Count - 1) : 0;

            for (int k = 0; k < bldg.Floors.Count; k++)
            {
                vWWR[k] = BOT + (k * WWRinc);
            }
            for (int k = 0; k < bldg.Floors.Count; k++)
            {

                // Every sensor in af_sensors on a floor gets that floor's ratio; the building is
                // changed in place and returned.
                for (int j = 0; j < bldg.Floors[k].af_sensors.Count; j++)
                {
                    bldg.Floors[k].af_sensors[j].WWR = vWWR[k];
                }
            }
            return bldg;
        }

        /// <summary>
        /// Linearly maps OldValue from [OldMin, OldMax] to [NewMin, NewMax], with each max given
        /// before its min; remap(5, 10, 0, 1, 0) returns 0.5. Equal OldMax and OldMin divide by
        /// zero and give an infinite or NaN result.
        /// </summary>
        public double remap(double OldValue, double OldMax, double OldMin, double NewMax, double NewMin)
        {
            double OldRange = (OldMax - OldMin);
            double NewRange = (NewMax - NewMin);
            return (((OldValue - OldMin) * NewRange) / OldRange) + NewMin;
        }


        /// <summary>
        /// Converts between degrees and radians, using 180 degrees = π radians.
        /// </summary>
        public double rad2deg(double angleRad)
        {
            return (180.0 * angleRad / Math.PI);
        }
        public double deg2rad(double angleDeg)
        {
            return (Math.PI * angleDeg / 180.0);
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
            get { return new Guid("D2E528BE-0AF0-4C25-99F0-527736589547"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and acces them like this:
                return Properties.Resources.vfac;
            }
        }




    }
}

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
using System.Threading;
using Rhino.Collections;
using UrbanDaylightLib;
using Rhino;
using UrbanDaylight.Properties;

namespace UrbanDaylight
{
    /// <summary>
    /// Sets each sensor's WWR to 0 or 1 following a cosine wave along its edge, giving alternating
    /// open and closed bands.
    /// </summary>
    public class UD3_CosineFacade : GH_Component
    {
        //global parameters
        public OutForm SimConsoleForm;
        public SimulationParametersInput inputForm;
        public Thread theThread;
        public Thread pbupdate;

        /// <summary>
        /// Initializes a new instance of the UD3_CosineFacade class.
        /// </summary>
        public UD3_CosineFacade()
          : base("CosineFacade", "CosineFacade", "Model your facade with a cosine function", "UD", "Facade")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building Data Collection", "BLDG", "...", GH_ParamAccess.list);
            pManager.AddNumberParameter("Frequency", "FREQ", "...", GH_ParamAccess.item);
            pManager.AddNumberParameter("Balance", "BAL", "...", GH_ParamAccess.item);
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
            
            if (!DA.GetDataList(0, dcs)) return;
            if (dcs.Count > 0)
            {
                foreach (GH_ObjectWrapper dc in dcs)
                {
                    // If any item is not a Building, the whole solution returns with no output,
                    // and no building in the list is processed.
                    if (!(dc.Value is Building))
                    {
                        return;
                    }
                    Building building = dc.Value as Building;
                    bldgs.Add(building.Copy());
                }
            }
      
            // variables            
            double frq = 0;
            double bal = 0;


            // input data

            if (!DA.GetData(1, ref frq)) return;
            if (!DA.GetData(2, ref bal)) return;

            
            bool inv = false;
            
            // Maps BAL 0..1 to a threshold of 1..-1: 0 gives 1, 0.5 gives 0, 1 gives -1. A higher
            // balance lowers the threshold, so more sensors open.
            bal = -((bal * 2 )- 1);

            foreach (Building b in bldgs)
            {
                for (int j = 0; j < b.Floors.Count; j++)
                {
                    
                    for (int i = 0; i < b.Floors[j].af_sensors.Count; i++)
                    {
                        double shift = 0;
                        double a = 1;

                        
                        int round = Convert.ToInt32(b.Floors[j].af_sensors[i].edg_lenght/frq);
                        // Whole number of periods along the edge, for example edge 12 and FREQ 2
                        // give 12/2/2 = 3. Math.Round rounds halves to even, so 2.5 gives 2. A
                        // FREQ of zero makes the division infinite and the Int32 conversion throw.
                        int rounda = Convert.ToInt32(Math.Round(b.Floors[j].af_sensors[i].edg_lenght / frq / 2));
                        // -cos starts at -1 where edg_at is 0. Because there is a whole number of
                        // periods, the far end is also at -1. With 3 periods, the midpoint gives
                        // -cos(3π) = 1. With 0 periods, every sensor gets -1.
                        double sinVal = a * -Math.Cos(shift + (rounda * 2 * Math.PI * (b.Floors[j].af_sensors[i].edg_at/ b.Floors[j].af_sensors[i].edg_lenght)));
                        double clipval;
                        // The comparison is strict, so a value equal to the threshold counts as
                        // open. With BAL 1 (threshold -1) every sensor opens.
                        if (sinVal < bal)
                        {
                            clipval = 0;
                        }
                        else
                        {
                            clipval = 1;
                        }
                        if(inv == true)
                        {
                            double invval = sinVal + bal;
                            if (invval > 1)
                            {
                                invval = 1;
                            }
                            if (invval < -1)
                            {
                                invval = -1;
                            }
                            b.Floors[j].af_sensors[i].WWR = invval;
                        }
                        else
                        {
                            b.Floors[j].af_sensors[i].WWR = clipval;
                        }
                    }
                }

            }

            // The WWR values are written into copies of the Building objects received on BLDG,
            // and the copies are output.
            DA.SetDataList(0, bldgs);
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
                return Resources.cosfac;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("AE655DB9-7062-4F7F-B0F2-DD2799417E49"); }
        }

    }
}

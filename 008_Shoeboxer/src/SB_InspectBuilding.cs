/*
 * Collects the Building objects wired into the component and outputs their floor-plan perimeter
 * and core Breps as two trees, one branch per building index. SolveInstance unwraps the input list
 * into Buildings, then walks each building's floors and appends every floor's geometry to that
 * building's branch, so a branch holds the Breps of all its floors in floor order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ShoeboxerLib;

namespace Shoeboxer
{
    public class SB_InspectBuilding : GH_Component
    {
        public SB_InspectBuilding() : base("Inspect Buildings", "Buildings", "Inspect Buildings", "Umi", "Inspectors") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building Data Collection", "Bldg", "...", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Perimeter", "P", "Perimeter");
            pManager.Register_GenericParam("Core", "C", "Core");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Building> building_unit = new List<Building>();

            List<GH_ObjectWrapper> __buildingdata = new List<GH_ObjectWrapper>();
            if (!DA.GetDataList(0, __buildingdata))
                return;

            if (__buildingdata.Count > 0)
            {
                foreach (GH_ObjectWrapper obj in __buildingdata)
                {
                    // A single item whose value is not a Building ends the solve before any output
                    // is set, so neither tree is produced.
                    if (!(obj.Value is Building))
                        return;

                    Building bld = (obj).Value as Building;

                    building_unit.Add(bld);
                }
            }

            DataTree<Brep> PBRPS = new DataTree<Brep>();
            DataTree<Brep> CBRPS = new DataTree<Brep>();
            foreach (Building b in building_unit)
            {
                foreach (FloorPlan f in b.Floors)
                {
                    // Branches are keyed by b.Index, not by list position, so two buildings with
                    // the same Index share a branch and their Breps are appended together.
                    CBRPS.AddRange(f.BREP_CORES, new GH_Path(b.Index));
                    PBRPS.AddRange(f.BREP_PERIM, new GH_Path(b.Index));
                }
            }

            // Output 0 is the perimeter and output 1 is the core, matching the order the outputs
            // were registered.
            DA.SetDataTree(0, PBRPS);
            DA.SetDataTree(1, CBRPS);

        }
        protected override System.Drawing.Bitmap Icon
        { get { return null; } }
        public override Guid ComponentGuid { get { return new Guid("{72bd7bbe-70a0-45cf-83b5-4662f52b0f5b}"); } }

    }
}

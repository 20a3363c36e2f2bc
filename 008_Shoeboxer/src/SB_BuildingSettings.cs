/*
 * Builds a BuilderSettingsContainer from numeric inputs and three JSON strings, then outputs it
 * serialised with toJSON, the form that SB_Builder's SET input parses with fromJSON. Each solve
 * starts from a fresh container, but the perimeter, core and window definitions are fields that
 * survive between solves. Any input that yields no data ends the solve with no output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;

using Grasshopper.Kernel.Types;

using ShoeboxerLib;

using ArchsimLib;

namespace Shoeboxer
{
    public class SB_BuildingSettings : GH_Component
    {
        /// <summary>
        /// Kept across solves: a blank Perim, Core or Win string reuses the definition parsed on an
        /// earlier solve, or the default one if none has been parsed yet.
        /// </summary>
        private ArchsimLib.ZoneDefinition conZset = new ArchsimLib.ZoneDefinition();
        private ArchsimLib.ZoneDefinition conCset = new ArchsimLib.ZoneDefinition();
        private ArchsimLib.WindowSettings conWset = new ArchsimLib.WindowSettings();


        private ShoeboxerLib.BuilderSettingsContainer setCont = new ShoeboxerLib.BuilderSettingsContainer();


        /// <summary>
        /// Initializes a new instance of the SB_BuildingSettings class.
        /// </summary>
        public SB_BuildingSettings() :  base("Building settings", "Set", "Building settings", "Umi", "Shoeboxer" ) { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Perimeter offset", "Off", "Perimeter offset", GH_ParamAccess.item, 6);
            pManager.AddNumberParameter("Room width", "W", "Room width", GH_ParamAccess.item , 6);
            pManager.AddNumberParameter("Floor2Floor", "F2f", "Floor2Floor", GH_ParamAccess.item , 3);
            pManager.AddNumberParameter("Fdist", "Fdist", "Fdist", GH_ParamAccess.item , 2);
            pManager.AddNumberParameter("Window to wall ratio", "Wwr", "Window to wall ratio", GH_ParamAccess.item , 0.5);
            pManager.AddIntegerParameter("Sampling", "Smpl", "Zone samples per orientation", GH_ParamAccess.item , 1);
            pManager.AddTextParameter("Zone Settings", "Perim", "Zone settings in XML format", GH_ParamAccess.item);
            pManager.AddTextParameter("Zone Settings", "Core", "Zone settings in XML format", GH_ParamAccess.item);
            pManager.AddTextParameter("Window Settings", "Win", "Window settings in XML format", GH_ParamAccess.item);
            pManager.AddIntegerParameter("ShadingRes", "Sres", "ShadingRes" , GH_ParamAccess.item,20);
            pManager.AddNumberParameter("MeshRes", "Mres", "MeshRes" , GH_ParamAccess.item ,2);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_StringParam("Building settings", "SET", "Building settings");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Starting from a new container means nothing from a previous solve leaks in except
            // the three definitions held in fields.
            setCont = new ShoeboxerLib.BuilderSettingsContainer();

            // These fields are filled directly through ref. A failed read leaves a partly filled
            // container, but the early return means it is never output.
            if (!DA.GetData(0, ref setCont.PerimeterOffset)) { return; }
            if (!DA.GetData(1, ref setCont.RoomWidth)) { return; }
            if (!DA.GetData(2, ref setCont.FloorToFloorDistance)) { return; }
            if (!DA.GetData(3, ref setCont.FacadeSegmentLength)) { return; }

            Double wwr_gb = 0;
            if (!DA.GetData(4, ref wwr_gb)) { return; }
            // One array instance is shared by all four orientations, so a single ratio such as 0.5
            // becomes {0.5} for N, S, E and W. Changing an element through one of these fields
            // changes it for all four.
            double[] wwr_gbArr = { wwr_gb };
            setCont.WWRARR_N = wwr_gbArr;
            setCont.WWRARR_S = wwr_gbArr;
            setCont.WWRARR_E = wwr_gbArr;
            setCont.WWRARR_W = wwr_gbArr;

            // The sampling count likewise applies to every orientation.
            int ssampling = 1;
            if (!DA.GetData(5, ref ssampling)) { return; }
            setCont.SamplingRateN = ssampling;
            setCont.SamplingRateS = ssampling;
            setCont.SamplingRateE = ssampling;
            setCont.SamplingRateW = ssampling;

            string conZsetString = null;
            string conCsetString = null;
            string conWsetString = null;

            // These text inputs have no default value, so they must be connected for the solve to
            // get past them.
            if (!DA.GetData(6, ref conZsetString)) { return; }
            if (!String.IsNullOrWhiteSpace(conZsetString)) conZset = ArchsimLib.ZoneDefinition.fromJSON(conZsetString);

            if (!DA.GetData(7, ref conCsetString)) { return; }
            if (!String.IsNullOrWhiteSpace(conCsetString)) conCset = ArchsimLib.ZoneDefinition.fromJSON(conCsetString) ;

            if (!DA.GetData(8, ref conWsetString)) { return; }
            if (!String.IsNullOrWhiteSpace(conWsetString)) conWset = ArchsimLib.WindowSettings.fromJSON(conWsetString);

            setCont.PerimeterSettings = conZset;
            setCont.CoreSettings = conCset;
            setCont.WindowSettings = conWset;


            if (!DA.GetData(9, ref setCont.HorizontalShadingDiv)) { return; }
            if (!DA.GetData(10, ref setCont.EnvelopeResolution)) { return; }

            // F2FSTRICT is false in every container this component outputs, whatever the
            // container's own default is.
            setCont.F2FSTRICT = false;

            // The output string is JSON from toJSON, the same form the other components read back
            // with fromJSON.
            var output_xml = setCont.toJSON();

            DA.SetData(0, output_xml);
        }





        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Umi_BuildingSettings;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{39fc991e-236c-4423-a457-fb46b2ee279c}"); }
        }
    }
}

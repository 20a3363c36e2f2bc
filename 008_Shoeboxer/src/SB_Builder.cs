/*
 * Turns a list of floor Breps into Building objects that share one zoning group name and one set
 * of builder settings, and outputs those buildings along with the settings as JSON. The settings
 * live in the setCont field. The attribute button opens a modal dialog that edits the field by
 * reference, a text input can replace it on each solve, and Write/Read keep it in the saved
 * definition under the key "settings". Library starts from the defaults and is swapped for the
 * document's library pointer whenever one is found at solve time.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;
using ShoeboxerLib;
using Grasshopper.Kernel.Types;
using ArchsimLib;
using Grasshopper;

namespace Shoeboxer
{
    ///<summary>Component that groups floor geometry into buildings with their zoning settings</summary>
    public class SB_Builder : Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// Non-null only while the settings dialog is open; the button handler checks it so a
        /// second dialog is not opened.
        /// </summary>
        public SB_BuilderParamInput inputForm = null;


        /// <summary>
        /// Passed to the settings dialog. SolveInstance replaces it with the document's library
        /// when LibrarySync returns one, so the dialog sees that replacement only after a solve has
        /// run.
        /// </summary>
        public ArchsimLib.Library Library = ArchsimLib.LibraryDefaults.loadDefualtLibrary();
        /// <summary>
        /// Settings given to every Building built in a solve and echoed on the second output. The
        /// dialog, the SET input and Read can each replace it.
        /// </summary>
        private ShoeboxerLib.BuilderSettingsContainer setCont = new ShoeboxerLib.BuilderSettingsContainer();
        
        public SB_Builder() : base("Group Buildings", "Group", "Build up simulation geometry", "Umi", "Shoeboxer" ) { }

        private CustomAttributes_1Btn ac;
        /// <summary>
        /// Swaps in attributes that draw a button and routes its mouse-down to b2_MouseDownEvent.
        /// </summary>
        public override void CreateAttributes()
        {
            ac = new CustomAttributes_1Btn(this);
            ac.MouseDownEvent += b2_MouseDownEvent;
            m_attributes = ac;
        }
       
        
        private void inputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }

        /// <summary>
        /// Button event handler
        /// </summary>
        /// <param name="sender"></param>
        private void b2_MouseDownEvent(object sender)
        {
            // ShowDialog returns only when the dialog closes, so the field is reset and the
            // solution expired after the user is done. Expiring recomputes the outputs with the
            // edited settings.
            if (inputForm == null)
            {
                // setCont is passed by ref, so the dialog can edit or replace the field itself.
                inputForm = new SB_BuilderParamInput(ref setCont, Library);
                inputForm.FormClosing += inputForm_FormClosing;
                inputForm.ShowDialog();
                inputForm = null;
                ExpireSolution(true);
            }

        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Analysis", "GEO", "Analysis Geometry: Volumetric representation (Brep) of the floors of the Buildings", GH_ParamAccess.list);
            pManager.AddTextParameter("Optional Settings", "SET", "Optional Settings in XML format to override GUI settings" , GH_ParamAccess.item);
            pManager.AddTextParameter("Zoning group name", "Name", "Zoning group name" , GH_ParamAccess.item);

            pManager[1].Optional = true;
            pManager[2].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Buildings", "BLDG", "Data collection of building geometry");
            pManager.Register_GenericParam("UI Settings in XML format", "SET", "UI Settings in XML format");

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //    - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
            //    Get document pointer from GH canvas
            var doc = this.OnPingDocument();
            var docPointer = LibrarySync.getDocLibraryPointer(this.InstanceGuid, doc);
            if (docPointer != null)
            {
                Library = docPointer;
            }
            //    - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -

            string zoneName = "";
            List<GH_Brep> g_geoArray = new List<GH_Brep>();

            // Without a geometry list the solve stops here and both outputs stay empty.
            if (!DA.GetDataList(0, g_geoArray)) { return; }
            string xmlInput = null;
            DA.GetData(1, ref xmlInput);
            // A SET string replaces the GUI settings for this and later solves, because the parsed
            // container is stored in the field that Write saves.
            if (xmlInput != null) { setCont = BuilderSettingsContainer.fromJSON(xmlInput); }
            {
                DA.GetData(2, ref zoneName);
            }

            // -----------------

            Guid guid = System.Guid.NewGuid();
            // Without a Name, a fresh GUID names the group, so each recompute gives the buildings
            // a different group name.
            var zoneGroupName = guid.ToString();

            if (!String.IsNullOrWhiteSpace(zoneName))
                zoneGroupName = zoneName;

            List<Building> buildings = new List<Building>();
            // i is the position in the input list, so null items leave gaps in building indexes:
            // for [A, null, B] the buildings get 0 and 2.
            for (int i = 0; i < g_geoArray.Count; i++)
            {

                if (g_geoArray[i] != null)
                {
                    // Geometry not referenced from the Rhino document keeps the default Guid and
                    // the name noName.
                    Guid id = new Guid();
                    string nameX = "noName";
                    if (g_geoArray[i].IsReferencedGeometry)
                    {
                        id = g_geoArray[i].ReferenceID;
                        if (id != System.Guid.Empty)
                        {
                            // For referenced geometry, the Rhino object's attribute name becomes
                            // the building name when it is not blank.
                            var rhobj = Rhino.RhinoDoc.ActiveDoc.Objects.Find(id);
                            var name = rhobj.Attributes.Name;
                            if (!String.IsNullOrWhiteSpace(name)) {
                                nameX= name;
                            }
                        }
                    }
                    
                    Building b = new Building(g_geoArray[i].Value, nameX, zoneGroupName, i, id.ToString(), setCont);
                    buildings.Add(b);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Shoeboxer: Null reference");
                }
            }

            DA.SetDataList(0, buildings);
            DA.SetData(1, setCont.toJSON());

        }


        /// <summary>
        /// Exceptions from serialising the settings are swallowed, so base.Write still stores the
        /// rest of the component.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            try
            {
                writer.SetString("settings", setCont.toJSON());

            }
            catch (Exception)
            {

            }
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            try
            {
                string xmlInput = reader.GetString("settings");
                // An empty or missing entry keeps the current settings, and a parse failure is
                // swallowed in the same way.
                if (xmlInput != "" && xmlInput != null) { setCont = BuilderSettingsContainer.fromJSON(xmlInput); }
            }
            catch (Exception)
            {

            }
            return base.Read(reader);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Umi_Building;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("132FC027-506E-4852-9AE2-FF013432E254"); }
        }
    }
}

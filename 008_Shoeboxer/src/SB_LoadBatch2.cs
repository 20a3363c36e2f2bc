/*
 * Loads shoebox simulation results from a working directory and regroups them by building name, so
 * buildings that share a name across building groups merge into one output branch. SolveInstance
 * reads the first city model for the directory and sorts the distinct names. For each name it
 * collects Rhino geometry, sums floor area and sums result lists label by label. The Outputs
 * button opens a ZoneResSelector that edits ZRsettings in place, and closing it reruns the solve
 * with the new selection. ZRsettings is also saved to and restored from the Grasshopper file as
 * JSON.
 */
using ArchsimLib;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Geometry;
using Shoeboxer.Properties;
using ShoeboxerLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Shoeboxer
{
    public class SB_LoadBatch2 : GH_Component
    {
        /// <summary>
        /// Open selector window, or null when none is shown; the button only opens a new window
        /// while this is null.
        /// </summary>
        public ZoneResSelector inputForm;
        /// <summary>
        /// City model from the latest solve with the toggle on; it stays null until then, and while
        /// it is null the button does nothing.
        /// </summary>
        public serializableCityModel City;
        private CustomAttributes_1Btn ac;
        /// <summary>
        /// Output selection shared with the selector form and passed to SB_Results for each
        /// building, so edits in the form shape the next solve.
        /// </summary>
        public ZoneResSelectorSettings ZRsettings = new ZoneResSelectorSettings();

        /// <summary>
        /// Initializes a new instance of the SB_LoadBatch2 class.
        /// </summary>
        public SB_LoadBatch2()
        : base("Load result file", "Load Results 2",
            "Load result file and filter columns by tags",
            "Umi", "Shoeboxer")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this componenet.
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Dir", "Dir", "Working directory", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Toggle", "Tog", "Toggle", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Results", "Res", "Results");
            pManager.Register_GenericParam("Results", "Lables", "Results");
            pManager.Register_GenericParam("Geo", "Geo", "Geo");
            pManager.Register_GenericParam("Area", "Area", "Area");
        }
        public override void CreateAttributes()
        {
            // The single-button attributes replace the default ones so the component shows an
            // Outputs button wired to the selector.
            ac = new CustomAttributes_1Btn(this);
            ac.btnText = "Outputs";
            ac.MouseDownEvent += new CustomAttributes_1Btn.Button_Handler(b2_MouseDownEvent);
            m_attributes = ac;
        }

        private void b2_MouseDownEvent(object sender)
        {
            if ((inputForm == null) && (City != null))
            {
                // The form is built from the first building group's first thermal model settings
                // and gets ZRsettings by reference, so its edits land in this component's field.
                inputForm = new ZoneResSelector(City.BuildingGroups[0].ThermalModels[0].settings, ref ZRsettings);
                inputForm.FormClosing += inputForm_FormClosing;
                inputForm.Show();
            }
        }

        private void inputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing the field lets the button open a fresh form later, and expiring the
            // solution reruns SolveInstance so outputs follow the edited selection.
            inputForm = null;
            ExpireSolution(true);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string dir = "";
            if (!DA.GetData(0, ref dir)) { return; }

            bool toggle = false;
            if (!DA.GetData(1, ref toggle)) { return; }
            // Nothing is loaded unless the toggle is true and the directory is non-blank.
            if (!toggle) { return; }
            if (string.IsNullOrWhiteSpace(dir)) { return; }

            // Only the first city model returned for the directory is used.
            City = serializableCityModel.LoadBatchfromWorkingDir(dir)[0];

            // Distinct building names across all groups; a name found in several groups becomes
            // one entry, and its results are summed below.
            string[] uniqueBuildings = new HashSet<string>(City.BuildingGroups.SelectMany(y => y.Buildings.Select(z => z.Name)).ToList()).ToArray();
            NumericComparer comparer = new NumericComparer();

            // The sorted position of each name becomes the first path index i of every output
            // tree.
            Array.Sort(uniqueBuildings, comparer);
            DataTree<double> resT = new DataTree<double>();
            DataTree<string> labelT = new DataTree<string>();
            DataTree<double> area = new DataTree<double>();
            DataTree<GeometryBase> geo = new DataTree<GeometryBase>();

            string tags = "";
            for (int i = 0; i < ZRsettings.output2Display.Count; i++)
            {
                tags += " " + ZRsettings.output2Display[i].ToString();
            }

            // for each building


            for (int i = 0; i < uniqueBuildings.Length; i++)
            {
                double buildingArea = 0.0;
                List<GeometryBase> buildingGeo = new List<GeometryBase>();
                Dictionary<string, List<double>> resDict = new Dictionary<string, List<double>>();

                for (int j = 0; j < City.BuildingGroups.Count; j++)
                {
                    for (int k = 0; k < City.BuildingGroups[j].Buildings.Count; k++)
                    {
                        var building = City.BuildingGroups[j].Buildings[k];

                        if (building.Name == uniqueBuildings[i])
                        {

                            // new Guid throws FormatException if RhinoDocID is not a GUID string.
                            // An empty GUID only skips the geometry lookup, and area and results
                            // still count.
                            Guid rhinoId = new Guid(building.RhinoDocID);

                            if (rhinoId != Guid.Empty)
                            {
                                // Find returns null when the object is not in the active document,
                                // and then the building adds no geometry.
                                var rhObj = RhinoDoc.ActiveDoc.Objects.Find(rhinoId);
                                
                                if (rhObj != null)
                                {
                                    buildingGeo.Add(rhObj.Geometry);
                                }
                            }
                            // Area accumulates perimeter plus core area over every building with
                            // this name.
                            buildingArea += building.geoProperties.PerimeterArea + building.geoProperties.CoreArea;

                            var group = City.BuildingGroups[j];
                            // Result lists keyed by label for this building and its group, shaped
                            // by ZRsettings.
                            Dictionary<string, List<double>> results = SB_Results.cookBuildingSimpleOri(building, group, ZRsettings);
                            List<string> keyLabels = new List<string>(results.Keys);
                            keyLabels.Sort();
                            for (int u = 0; u < keyLabels.Count; u++)
                            {
                                if (!resDict.ContainsKey(keyLabels[u]))
                                {
                                    resDict.Add(keyLabels[u], results[keyLabels[u]]);
                                }
                                else
                                {
                                    // A label already present is summed element by element over
                                    // the stored list's length; for example [1, 2] then [3, 4]
                                    // gives [4, 6]. The new list must be at least as long as the
                                    // stored one.
                                    resDict[keyLabels[u]] = resDict[keyLabels[u]].Select((x, y) => x + results[keyLabels[u]][y]).ToList();
                                }
                            }

                        }
                    }
                }

                List<string> lables = new List<string>(resDict.Keys);
                lables.Sort();
                for (int h = 0; h < lables.Count; h++)
                {
                    // Each label gets path {i;h}, so the third name with labels A and B yields
                    // {2;0} and {2;1}. Geometry and area repeat on every label branch so all four
                    // trees line up, and a name with no labels produces no branches.
                    int[] address = { i, h };
                    resT.AddRange(resDict[lables[h]], new GH_Path(address));
                    labelT.Add(lables[h], new GH_Path(address));
                    geo.AddRange(buildingGeo, new GH_Path(address));
                    area.Add(buildingArea, new GH_Path(address));
                }

            }

            DA.SetDataTree(0, resT);
            DA.SetDataTree(1, labelT);
            DA.SetDataTree(2, geo);
            DA.SetDataTree(3, area);
        }

        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Fixed identifier Grasshopper uses to match saved instances of this component, so
            // changing it detaches existing files.
            get { return new Guid("{DC22A814-9BAC-4AF7-AA25-D3ECFD53AFDA}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.loadResults;
            }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The selection is stored as JSON next to the base component data so it survives
            // reopening the file.
            writer.SetString("settings", ZRsettings.toJSON());
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            string settingsS = reader.GetString("settings");
            // A null or empty stored string keeps the default settings from the field initializer.
            if (!string.IsNullOrEmpty(settingsS))
            {
                ZRsettings = ZoneResSelectorSettings.fromJSON(settingsS);
            }

            return base.Read(reader);
        }
    }
}

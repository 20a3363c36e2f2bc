/*
 * Loads every city model from a shoebox working directory and outputs one branch per building,
 * keeping the batch, group and building indices in the tree paths. SolveInstance stores the loaded
 * batch in Batch. For each building it then looks up Rhino geometry, records floor area and writes
 * the cooked result lists with their labels. The Outputs button opens a ZoneResSelector on the
 * first model's thermal settings, which edits ZRsettings in place, and closing it reruns the
 * solve. ZRsettings is saved to and loaded from the Grasshopper file as JSON.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

using Rhino.Geometry;

using Shoeboxer.Properties;
using ShoeboxerLib;
using Rhino;
using ArchsimLib;
using System.Linq;

/// <summary>
/// Holds all classes regarding the shoe boxer grasshopper componenet
/// </summary>
namespace Shoeboxer
{
    /// <summary>
    /// Grasshopper component for loading the results from running a shoeboxer building list.
    /// </summary>
    public class SB_LoadBatch : GH_Component
    {
        /// <summary>
        /// Open selector form, or null; a new form is only opened while this is null.
        /// </summary>
        public ZoneResSelector inputForm;
        /// <summary>
        /// Batch from the latest solve with the toggle on; the button needs its first model to
        /// exist.
        /// </summary>
        public List<serializableCityModel> Batch;
        private CustomAttributes_1Btn ac;
        /// <summary>
        /// Output selection shared by reference with the selector form and passed to SB_Results for
        /// every building.
        /// </summary>
        public ZoneResSelectorSettings ZRsettings = new ZoneResSelectorSettings();

        /// <summary>
        /// Initializes a new instance of the SB_LoadBatch class.
        /// </summary>
        public SB_LoadBatch()
        : base("Load result file", "Load Results",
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
            // Replaces the default attributes with a one-button layout whose mouse-down opens the
            // selector.
            ac = new CustomAttributes_1Btn(this);
            ac.btnText = "Outputs";
            ac.MouseDownEvent += new CustomAttributes_1Btn.Button_Handler(b2_MouseDownEvent);
            m_attributes = ac;
        }

        private void b2_MouseDownEvent(object sender)
        {
            // Checks that a batch is loaded and that its first model has a building group with a
            // thermal model, because the form is built from that model's settings.
            if ((inputForm == null) && (Batch != null) && Batch.Any() && Batch[0].BuildingGroups.Any()
                && Batch[0].BuildingGroups[0].ThermalModels.Any())
            {
                inputForm = new ZoneResSelector(Batch[0].BuildingGroups[0].ThermalModels[0].settings, ref ZRsettings);
                inputForm.FormClosing += inputForm_FormClosing;
                inputForm.Show();
            }
        }

        private void inputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing the field allows reopening, and ExpireSolution reruns SolveInstance so
            // results follow the edited ZRsettings.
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
            // No load happens unless the toggle is true and the directory is non-blank.
            if (!toggle) { return; }
            if (string.IsNullOrWhiteSpace(dir)) { return; }
            
            // All city models found in the directory are kept, and the batch index i becomes the
            // first path element.
            Batch =  serializableCityModel.LoadBatchfromWorkingDir(dir);

            DataTree<double> resT = new DataTree<double>();
            DataTree<string> labelT = new DataTree<string>();
            DataTree<double> area = new DataTree<double>();
            DataTree<GeometryBase> geo = new DataTree<GeometryBase>();

            string tags = "";
            for (int i = 0; i < ZRsettings.output2Display.Count; i++)
            {
                tags += " " + ZRsettings.output2Display[i].ToString();
            }

            for (int i = 0; i < Batch.Count; i++)
            {
                for (
                    int j = 0; j < Batch[i].BuildingGroups.Count; j++)
                {
                    for (
                        int k = 0; k < Batch[i].BuildingGroups[j].Buildings.Count; k++)
                    {
                        BuildingSerializable building = Batch[i].BuildingGroups[j].Buildings[k];
                        BuildingGroupSerializable group = Batch[i].BuildingGroups[j];
                        // new Guid throws FormatException for a string that is not a GUID.
                        // Geometry and area are only output when the ID is non-empty, while
                        // results below are produced either way.
                        Guid rhinoId = new Guid(building.RhinoDocID);
                        
                        if (rhinoId != Guid.Empty)
                        {
                            var rhObj = RhinoDoc.ActiveDoc.Objects.Find(rhinoId);
                            // Building path {i;j;k} is batch, group and building index, for
                            // example {0;1;3} for the fourth building of the second group in the
                            // first model.
                            int[] address = { i, j, k };

                            // An object missing from the active document leaves the geometry
                            // branch empty but still records the area.
                            if (rhObj != null)
                            {
                                geo.Add(rhObj.Geometry, new GH_Path(address));
                            }
                            // Floor area is core plus perimeter area.
                            area.Add((building.geoProperties.CoreArea + building.geoProperties.PerimeterArea), new GH_Path(address));
                        }

                        // A new dictionary per building keeps each building's results apart from
                        // the others.
                        Dictionary<string, List<double>> resDict = new Dictionary<string, List<double>>();

                        // Result lists keyed by label for this building, shaped by ZRsettings.
                        Dictionary<string, List<double>> results = SB_Results.cookBuildingSimpleOri(building, group, ZRsettings);
                        List<string> keyLabels = new List<string>(results.Keys);
                        keyLabels.Sort();
                        for (int u = 0; u < keyLabels.Count; u++)
                        {
                            if (!resDict.ContainsKey(keyLabels[u]))
                            {
                                resDict.Add(keyLabels[u],results[keyLabels[u]]);
                            } else
                            {
                                resDict[keyLabels[u]] = resDict[keyLabels[u]].Select((x, y) => x + results[keyLabels[u]][y]).ToList();
                            }
                        }


                            List<string> lables = new List<string>(resDict.Keys);
                        // Sorting fixes branch index h to the sorted label order.
                        lables.Sort();
                        for (int h = 0; h < lables.Count; h++)
                        {
                            // Results and labels sit one level below geometry and area: label h of
                            // building {i;j;k} goes to {i;j;k;h}, with its value list and its name
                            // on matching paths.
                            int[] address = { i, j, k, h };
                            resT.AddRange(resDict[lables[h]], new GH_Path(address));
                            labelT.Add(lables[h], new GH_Path(address));
                        }
                    }
                }
            }
            // Output order matches the registered parameters: results, labels, geometry, area.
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
            // Fixed identifier Grasshopper uses to match saved instances, distinct from the other
            // loader so both can coexist.
            get { return new Guid("{EEF5C94B-59CA-4C4A-87C1-3F7E35DB5DB3}"); }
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
            // The selection is stored as JSON so it survives saving and reopening the file.
            writer.SetString("settings" , ZRsettings.toJSON());
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            string settingsS = reader.GetString("settings");
            // A null or empty stored string keeps the default settings.
            if (!string.IsNullOrEmpty(settingsS))
            {
                ZRsettings = ZoneResSelectorSettings.fromJSON(settingsS);
            }

            return base.Read(reader);
        }
    }
}

/*
 * Takes a city that SB_RunEnvelope has given solver settings, attaches EnergyPlus thermal
 * settings, builds thermal models and shoeboxes, and saves the city as a .citx file. When Run is
 * true it also runs the simulations. The thermal settings live in the setCont field: the attribute
 * button edits them in a modal dialog, the optional Set input replaces them, and Write/Read keep
 * them in the saved definition. Each solve outputs the city, a shoebox zone tree, all thermal
 * models, the reference sensor vectors and a shading mesh tree; both trees start their paths with
 * {group; wwr; model}.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;
using System.Linq;

using Grasshopper.Kernel.Types;

using ShoeboxerLib;

using ArchsimLib;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using System.Windows;
using System.Linq.Expressions;
using System.IO;

namespace Shoeboxer
{
    public class SB_Solver : GH_Component
    {
        /// <summary>
        /// Non-null only while the settings dialog is open, which stops the button from opening a
        /// second one.
        /// </summary>
        private ArchsimLib.EnergyPlusSettingsWindow inputForm = null;

        /// <summary>
        /// Thermal settings attached to the city on each solve; the dialog, the Set input and Read
        /// each edit or replace it.
        /// </summary>
        private ArchsimLib.ThermalModelSettingsContainer setCont = new ArchsimLib.ThermalModelSettingsContainer();

        public SB_Solver() : base("Solver", "Solver", "", "Umi", "Shoeboxer") { }

        private CustomAttributes_1Btn ac;
        public override void CreateAttributes()
        {
            ac = new CustomAttributes_1Btn(this);
            ac.MouseDownEvent += b2_MouseDownEvent;

            m_attributes = ac;
        }


        public void theForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void b2_MouseDownEvent(object sender)
        {
            if (inputForm == null)
            {
                // setCont goes by ref so the dialog can change the field; closing the dialog
                // expires the solution so it rebuilds with the new settings.
                inputForm = new ArchsimLib.EnergyPlusSettingsWindow(ref setCont, ArchsimLib.OutputVars.Variables_Simple);
                inputForm.ShowDialog();

                inputForm = null;
                ExpireSolution(true);
            }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("City", "City", "City", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Run", "Run", "Run", GH_ParamAccess.item);
            pManager.AddTextParameter("Settings override(Optional)", "Set", "Settings", GH_ParamAccess.item);
            pManager[2].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("City", "City", "City");
            pManager.Register_GenericParam("Shoeboxes", "Shoe", "Mesh");
            pManager.Register_GenericParam("Thermal Model", "TM", "Thermal Model");
            pManager.Register_LineParam("Sensors", "Sens", "Sensors");
            pManager.Register_MeshParam("Shading", "Shd", "Shading Mesh");



        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            CityModel city = null;
            GH_ObjectWrapper m = null;
            if (!DA.GetData(0, ref m)) { return; }
            if (m != null)
            {
                if (!(m.Value is CityModel)) { return; }
                city = m.Value as CityModel;
            }

            // A city that never passed through RunEnv has no settings to hang thermal settings on,
            // so the solve stops with an error.
            if (city.setCont == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The city has no attached settings (have you run it through the RunEnv component yet?)");
                return;
            }

            bool run = false;
            // Run stays false unless set; models are built and the city saved whether or not it is
            // true.
            DA.GetData(1, ref run);

            string modSet = null;
            DA.GetData(2, ref modSet);


            // An override string replaces the stored settings for this and later solves, and is
            // what Write then saves.
            if (modSet != null) { setCont = ThermalModelSettingsContainer.fromJSON(modSet); }

            city.setCont.tmSettings = setCont;

            SB_SolverShared2 y = new SB_SolverShared2(city);
            // The eplus subfolder of the project folder is created before any model is built or
            // run.
            string path = city.setCont.ProjectDirectory + "\\" + city.setCont.ProjectName + "\\eplus";
            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);

            // Models and shoeboxes are built on every solve, before and independent of Run.
            y.buildTModelsAndShoeboxesForOutput(false);

            string citpath = city.setCont.ProjectDirectory + "\\" + city.setCont.ProjectName;
            var serializableCity = new serializableCityModel(city);
            // The city is written to <ProjectName>.citx in the project folder on each solve,
            // overwriting any earlier file.
            System.IO.File.WriteAllText(citpath + "\\" + city.setCont.ProjectName + ".citx", serializableCity.toJSON());


            if (run)
            {
                if (y == null) { return; }
                if (y.City == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please feed me with Buildings!"); return; }

                // Simulation runs only when Run is true, after the city file has already been
                // written.
                y.RunOnBackgroundThreadWithProgressBarModal(theForm_FormClosing);
            }

            DA.SetData(0, y.City);
            // Both trees are built from y.City; either helper returns null if anything throws
            // while building it.
            DA.SetDataTree(1, makeShoeboxTree(y.City));
            DA.SetDataList(2, y.City.BuildingGroups.SelectMany(bg => bg.ThermalModels));
            DA.SetDataList(3, y.City.RefSensorVectors);
            DA.SetDataTree(4, makeShoeboxShadingTree(y.City));



        }

        /// <summary>
        /// Serialisation errors are swallowed, so the base component state is still written.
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
                // Empty or unparsable saved settings leave the field's existing container in
                // place.
                if (xmlInput != "" && xmlInput != null) { setCont = ThermalModelSettingsContainer.fromJSON(xmlInput); }
            }
            catch (Exception)
            {

            }
            return base.Read(reader);
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("F1E60BFF-071C-43B2-932C-548986C55532"); }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Umi_EnergyEngine;


        /// <summary>
        /// The WWR count comes from the first building of each group. Each wwr branch receives the
        /// zones of the models whose tag (the ratio in percent) is that ratio's.
        /// </summary>
        public DataTree<Rhino.Geometry.Brep> makeShoeboxTree(CityModel City)
        {
            // Any exception, such as a group with no buildings, makes the method return null
            // instead of a partial tree.
            try
            {
                DataTree<Brep> renderGeometryTree = new DataTree<Brep>();

                for (int bldgGroup = 0; bldgGroup < City.BuildingGroups.Count; bldgGroup++)
                {
                    // Only the north ratio array of the group's first building defines the wwr
                    // branches; other orientations and buildings are not consulted.
                    var wwrs = City.BuildingGroups[bldgGroup].Buildings[0].Settings.WWRARR_N;
                    for (int wwr = 0; wwr < wwrs.Length; wwr++)
                    {
                        if (City.BuildingGroups[bldgGroup].ThermalModels != null)
                        {
                            for (int tm = 0; tm < City.BuildingGroups[bldgGroup].ThermalModels.Count; tm++)
                            {
                                // A model joins a wwr branch only when its tag equals WwrTag of
                                // that ratio. With ratios {0.3, 0.5}, a model tagged for 0.5 lands
                                // under {group; 1; model; zone}, and one matching neither ratio is
                                // left out.
                                if (City.BuildingGroups[bldgGroup].ThermalModels[tm].tag != BuildingGroup.WwrTag(wwrs[wwr])) continue;
                                for (int zone = 0; zone < City.BuildingGroups[bldgGroup].ThermalModels[tm].Zones.Count; zone++)
                                {
                                    // The model index keeps its position in ThermalModels, so
                                    // branch paths can skip model numbers that belong to other wwr
                                    // branches.
                                    int[] setp = { bldgGroup, wwr, tm, zone };
                                    renderGeometryTree.Add(City.BuildingGroups[bldgGroup].ThermalModels[tm].Zones[zone].b, new Grasshopper.Kernel.Data.GH_Path(setp));
                                }
                            }
                        }
                    }
                }
                return renderGeometryTree;

            }
            catch
            {
                return null;
            }
        }



        /// <summary>
        /// Paths are {group; wwr; model}, and all shading meshes of a model share one branch; models
        /// go to the wwr branch of their tag, as in makeShoeboxTree.
        /// </summary>
        public DataTree<Rhino.Geometry.Mesh> makeShoeboxShadingTree(CityModel City)
        {
            try
            {
                DataTree<Mesh> renderGeometryTree = new DataTree<Mesh>();

                for (int bldgGroup = 0; bldgGroup < City.BuildingGroups.Count; bldgGroup++)
                {
                    // Same wwr source and tag matching as makeShoeboxTree, so each shading branch
                    // lines up with the zone branches of the same model.
                    var wwrs = City.BuildingGroups[bldgGroup].Buildings[0].Settings.WWRARR_N;
                    for (int wwr = 0; wwr < wwrs.Length; wwr++)
                    {
                        if (City.BuildingGroups[bldgGroup].ThermalModels != null)
                        {
                            for (int tm = 0; tm < City.BuildingGroups[bldgGroup].ThermalModels.Count; tm++)
                            {
                                if (City.BuildingGroups[bldgGroup].ThermalModels[tm].tag != BuildingGroup.WwrTag(wwrs[wwr])) continue;
                                int[] setp = { bldgGroup, wwr, tm };
                                foreach (var shdObj in City.BuildingGroups[bldgGroup].ThermalModels[tm].ShadingGeometry)
                                {
                                    renderGeometryTree.Add(shdObj.MeshGeo, new Grasshopper.Kernel.Data.GH_Path(setp));
                                }


                            }
                        }
                    }
                }
                return renderGeometryTree;

            }
            catch
            {
                // Errors return null here as well, so a failure shows as an empty output rather
                // than an exception.
                return null;
            }
        }
    }
}

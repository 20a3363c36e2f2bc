/*
 * Takes a city model and, when the toggle is true, outputs each building's result series as two
 * matching data trees: values, and the labels for those values. A button on the component opens a
 * zone result selector form. The form edits the shared ZRsettings, which are saved with the
 * document through Write and Read and passed to result cooking in SolveInstance. Closing the form
 * expires the solution so the outputs are recomputed. The remaining public helpers read monthly
 * simulation CSVs from SAMPLE folders, find columns by heading text, weight shoebox loads into
 * building totals, pick the lowest-load window ratio per shoebox, and format results as CSV text.
 * SolveInstance does not call these helpers.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;
using System.Windows.Forms;
using System.Linq.Expressions;
using Grasshopper.Kernel.Attributes;
using ArchsimLib;

#endregion

namespace Shoeboxer
{
    public class SB_LoadRes : GH_Component
    {
        /// <summary>
        /// The selector form that is currently open, or null when none is shown. The button handler
        /// checks for null so it never opens a second form, and FormClosing sets it back to null.
        /// </summary>
        public resSelector inputForm;

        /// <summary>
        /// Passed by ref into the selector form and passed to cookBuildingSimpleOri on every
        /// toggled solve. It is written under the "settings" key so the selection survives saving
        /// and reopening.
        /// </summary>
        public ZoneResSelectorSettings ZRsettings = new ZoneResSelectorSettings();
        /// <summary>
        /// Zone ids from every thermal model in every building group, rebuilt on each solve. Using
        /// a set removes repeated ids before the list is handed to the form.
        /// </summary>
        HashSet<string> availableZoneIds = new HashSet<string>();

        /// <summary>
        /// The last CityModel received on input 0. It is kept between solves so the button can
        /// build the form, and it stays null until a solve receives a CityModel.
        /// </summary>
        ShoeboxerLib.CityModel City;
        /// <summary>
        /// Kept so the button event can be wired once the attributes are created.
        /// </summary>
        CustomAttributes_1Btn ac;

        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SB_LoadRes()
          : base("Load result file", "Load Results",
              "Load result file and filter columns by tags",
              "Umi", "Shoeboxer")
        {
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The settings are stored as JSON before the base class writes the rest of the
            // component state.
            writer.SetString("settings", ZRsettings.toJSON());
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var settingsString = reader.GetString("settings");
            // A missing or empty entry leaves the current settings, which are the defaults from
            // the field initializer, unchanged.
            if (!string.IsNullOrEmpty(settingsString))
            {
                this.ZRsettings = ZoneResSelectorSettings.fromJSON(settingsString);
            }

            return base.Read(reader);
        }

        public override void CreateAttributes()
        {
            // Replaces the default attributes with a one-button version labelled "Outputs", whose
            // mouse-down opens the selector form.
            ac = new CustomAttributes_1Btn(this);
            ac.btnText = "Outputs";
            ac.MouseDownEvent += new CustomAttributes_1Btn.Button_Handler(b2_MouseDownEvent);
            this.m_attributes = ac;
        }

        void b2_MouseDownEvent(object sender)
        {
            // The form opens only when none is already open and a city has been received. It is
            // built from the settings of the first thermal model in the first building group, so
            // the city needs at least one group holding at least one thermal model.
            if (inputForm == null && City != null)
            {
                inputForm = new resSelector(City.BuildingGroups[0].ThermalModels[0].settings, availableZoneIds.ToList(), ref ZRsettings);
                // The handler is subscribed before Show so that closing the form always clears the
                // field and triggers a recompute.
                inputForm.FormClosing += inputForm_FormClosing;
                inputForm.Show();
            }
        }
        void inputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.inputForm = null;
            // Recomputing with true makes the outputs reflect whatever the form changed in
            // ZRsettings.
            this.ExpireSolution(true);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // A generic item whose value must be a ShoeboxerLib.CityModel, or the solve ends
            // early.
            pManager.AddGenericParameter("City", "City", "City model", GH_ParamAccess.item);
            // Defaults to false, so results are produced only when the toggle is switched on.
            pManager.AddBooleanParameter("Toggle", "Tog", "Toggle", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output 0 carries the numeric series, one branch per building result.
            pManager.Register_GenericParam("Results", "Res", "Results");
            // Output 1 carries one label per branch, at the same path as its values on output 0.
            pManager.Register_GenericParam("Results", "Lables", "Results");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Parse data

            GH_ObjectWrapper city = null;
            // With no data on the city input the solve stops before any output is set.
            if (!DA.GetData(0, ref city))
                return;
            // A null wrapper leaves City at its previous value. A wrapper holding any other type
            // ends the solve.
            if (city != null)
            {
                if (!(city.Value is ShoeboxerLib.CityModel))
                    return;
                this.City = city.Value as ShoeboxerLib.CityModel;
            }

            bool tog = false;
            if (!DA.GetData(1, ref tog)) return;

            // This runs whether or not the toggle is on, so the form always lists the zone ids of
            // the latest city.
            this.availableZoneIds = new HashSet<string>(City.BuildingGroups.SelectMany(x => x.ThermalModels.SelectMany(y => y.Zones.Select(z => z.id))).ToList());

            // When the toggle is false, neither output is set and both stay empty.
            if (tog)
            {
                // toggle
                DataTree<double> result = new DataTree<double>();
                DataTree<string> resultNames = new DataTree<string>();
                // iterate over all buildings in all building groups

                for (int i = 0; i < this.City.BuildingGroups.Count; i++)
                {
                    for (int j = 0; j < this.City.BuildingGroups[i].Buildings.Count; j++)
                    {

                        ShoeboxerLib.Building bldg = this.City.BuildingGroups[i].Buildings[j];
                        ShoeboxerLib.BuildingGroup bldgGroup = this.City.BuildingGroups[i];
                        // Returns this building's series keyed by label, filtered by the current
                        // ZRsettings.
                        Dictionary<string, List<double>> resultsDict = ShoeboxerLib.SB_Results.cookBuildingSimpleOri(bldg, bldgGroup, this.ZRsettings);

                        List<string> resultNamesUnsorted = resultsDict.Keys.ToList();
                        // Sorting the keys fixes the order, so branch index k means the same label
                        // for every building. For example, keys "Heating" and "Cooling" become k=0
                        // Cooling and k=1 Heating.
                        resultNamesUnsorted.Sort();

                        for (int k = 0; k < resultNamesUnsorted.Count; k++)
                        {
                            // The path is {group i, building j, result k}. The whole value list
                            // goes into one branch, and the label goes into the same path on the
                            // second tree.
                            result.AddRange(resultsDict[resultNamesUnsorted[k]], new GH_Path(new int[] { i, j, k }));
                            resultNames.Add(resultNamesUnsorted[k], new GH_Path(new int[] { i, j, k }));
                        }
                    }
                }

                DA.SetDataTree(0, result);
                DA.SetDataTree(1, resultNames);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Shoeboxer.Properties.Resources.AS_filterData;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("BF6DC09B-35DD-4F4A-A10E-8DB11EA3CD62"); }
        }

        /// <summary>
        /// Matches case-insensitively after trimming both strings, and returns the first heading
        /// that contains the tag, or -1 when none does. Callers use the result directly as an
        /// index, so -1 makes the indexing throw IndexOutOfRangeException.
        /// </summary>
        public int getCol(string[] headings, string findTag)
        {
            for (int i = 0; i < headings.Length; i++)
            {
                if (headings[i].ToUpper().Trim().Contains(findTag.ToUpper().Trim()))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unlike getCol, this does no case folding or trimming, so spaces in the tag count. The
        /// diffuse-solar tag used below ends in a space and matches only headings that contain that
        /// space.
        /// </summary>
        public int getColContains(string[] headings, string findTag)
        {
            for (int i = 0; i < headings.Length; i++)
            {
                if (headings[i].Contains(findTag))
                {
                    return i;
                }
            }
            return -1;
        }


        /// <summary>
        /// Produces a blank line, a "BUILDING tag" line, a fixed header, then one comma-separated
        /// row per element of heat. cool and light must be at least as long as heat.
        /// </summary>
        public string stringifyBuildingRes(string bldgTag, double[] heat, double[] cool, double[] light)
        {
            string res = "\n";
            res += "BUILDING " + bldgTag + "\n";
            res += "heat[J],cool[J],light[J]\n";
            for (int i = 0; i < heat.Length; i++)
            {
                res += heat[i].ToString() + "," + cool[i].ToString() + "," + light[i].ToString() + "\n";
            }
            return res;
        }

        /// <summary>
        /// Writes one column per entry of bc.results: a header row of labels, then one row per time
        /// step. The step count comes from the first result, so results must be non-empty and every
        /// result needs at least that many values. For example, labels A and B with values [1,2]
        /// and [3,4] give "A,B\n1,3\n2,4\n".
        /// </summary>
        public string stringifyResults(ShoeboxerLib.BuildingResultsContainer bc)
        {
            int steps = bc.results[0].values.Count();
            string res = "\n";

            res = res + "BUILDING " + bc.BuildingID + "\n";
            for (int i = 0; i < bc.results.Count; i++)
            {
                if (i == bc.results.Count - 1)
                {
                    res = res + bc.results[i].label + "\n";
                }
                else
                {
                    res = res + bc.results[i].label + ",";
                }
            }
            for (int j = 0; j < steps; j++)
            {
                for (int i = 0; i < bc.results.Count; i++)
                {
                    if (i == bc.results.Count - 1)
                    {
                        res = res + bc.results[i].values[j].ToString() + "\n";
                    }
                    else
                    {
                        res = res + bc.results[i].values[j].ToString() + ",";
                    }
                }
            }            

            return res;
        }

        /// <summary>
        /// Combines each shoebox's monthly CSV into 12 monthly building values. Perimeter loads are
        /// per-area values multiplied by the shoebox area weight. Core loads are per-area values
        /// multiplied by the weight's share of PerimeterArea, then multiplied by CoreArea. Solar is
        /// per unit of shoebox facade, multiplied by that shoebox's share of the facade area. A
        /// failure inside the outer try is logged, and the sums gathered so far are still returned.
        /// </summary>
        public ShoeboxerLib.BuildingResultsContainer cookBuilding3(string basedir, ShoeboxerLib.Building bldg)
        {
            double floorHeight = bldg.geoProperties.Floor2FloorDistanceReal;
            double depth = bldg.Settings.PerimeterOffset;
            double depth_c = bldg.Settings.CoreDepth;
            double width = bldg.Settings.RoomWidth;
            double facadeArea = bldg.geoProperties.FacadeArea;

            // Floor areas of one shoebox's perimeter zone (Z0) and core zone (Z1). For example,
            // offset 5 and width 3 give a zArea of 15.
            double zArea = depth * width;
            double cArea = depth_c * width;

            double[] zheat = new double[12];
            double[] zcool = new double[12];
            double[] zlight = new double[12];
            double[] sheat = new double[12];
            double[] cheat = new double[12];
            double[] ccool = new double[12];
            double[] clight = new double[12];

            try
            {
                // The weight keys are shoebox indices. Each key names its folder, SAMPLE{sc}, and
                // looks up its own weight.
                List<int> shoeboxes = bldg.shoeboxAreaWeights.Keys.ToList();
                for (int n = 0; n < shoeboxes.Count; n++)
                {
                    int sc = shoeboxes[n];
                    RhinoApp.WriteLine(bldg.groupID + " Building " + bldg.Index + " Cluster " + sc );

                    // For example, key 2 reads basedir + "/SAMPLE2/SAMPLE2.csv".
                    string datafile = basedir + "/SAMPLE" + sc + "/SAMPLE" + sc + ".csv";
                    string path = File.ReadAllText(datafile);
                    string[] lines = path.Split('\n');
                    string[] headings = lines[0].Split(',');

                    // A heading that is not found yields -1, which makes the matching data lookup
                    // below throw. That throw is caught by that group's try block.
                    int heatData_Z0 = 0;
                    int coolData_Z0 = 0;
                    int lightData_Z0 = 0;
                    int solarData_Z0 = 0;
                    int heatData_Z1 = 0;
                    int coolData_Z1 = 0;
                    int lightData_Z1 = 0;

                    try
                    {
                        heatData_Z0 = getCol(headings, "Z0 IDEAL LOADS AIR:Zone Ideal Loads Supply Air Total Heating Energy [J]");
                        coolData_Z0 = getCol(headings, "Z0 IDEAL LOADS AIR:Zone Ideal Loads Supply Air Total Cooling Energy [J]");
                        lightData_Z0 = getCol(headings, "Z0 GENERAL LIGHTING:Lights Electric Energy [J](Monthly)");
                        solarData_Z0 = getCol(headings, "Z0:Zone Windows Total Transmitted Solar Radiation Energy [J]");
                        heatData_Z1 = getCol(headings, "Z1 IDEAL LOADS AIR:Zone Ideal Loads Supply Air Total Heating Energy [J]");
                        coolData_Z1 = getCol(headings, "Z1 IDEAL LOADS AIR:Zone Ideal Loads Supply Air Total Cooling Energy [J]");
                        lightData_Z1 = getCol(headings, "Z1 GENERAL LIGHTING:Lights Electric Energy [J](Monthly)");
                    }
                    catch (Exception e)
                    {
                        RhinoApp.WriteLine("Find cols in E+ output: " + e.Message);
                    }

                    // Row 0 is the header and is skipped, so row i fills month i-1. A file with
                    // fewer than 13 lines throws into the outer catch, and the remaining shoeboxes
                    // are not read.
                    for (int i = 0; i < 13; i++)
                    {
                        if (i != 0)
                        {
                            string[] data = lines[i].Split(',');

                            // Perimeter, core and solar each have their own try, so a missing
                            // column loses only that group for that month and logs the group's
                            // prefix.
                            try
                            {
                                zheat[i - 1] += (Convert.ToDouble(data[heatData_Z0]) / zArea) * bldg.shoeboxAreaWeights[sc];
                                zcool[i - 1] += (Convert.ToDouble(data[coolData_Z0]) / zArea) * bldg.shoeboxAreaWeights[sc];
                                zlight[i - 1] += (Convert.ToDouble(data[lightData_Z0]) / zArea) * bldg.shoeboxAreaWeights[sc];
                            }
                            catch (Exception e)
                            {
                                RhinoApp.WriteLine("ZONE: " + e.Message);
                            }

                            try
                            {
                                // Core values are summed here as weight fractions and multiplied
                                // by CoreArea only after the loop. For example, 300 / cArea 30 =
                                // 10; weight 50 / PerimeterArea 200 = 0.25; 10 × 0.25 = 2.5, and
                                // later 2.5 × CoreArea 400 = 1000.
                                cheat[i - 1] += (Convert.ToDouble(data[heatData_Z1]) / cArea) * (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea);
                                ccool[i - 1] += (Convert.ToDouble(data[coolData_Z1]) / cArea) * (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea);
                                clight[i - 1] += (Convert.ToDouble(data[lightData_Z1]) / cArea) * (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea);
                            }
                            catch (Exception e)
                            {
                                RhinoApp.WriteLine("CORE: " + e.Message);
                            }

                            try
                            {
                                // This is the shoebox's share of the building facade. For example,
                                // 0.25 of a facade area of 800 is 200. Transmitted solar of 600
                                // divided by width 3 × height 4 gives 50, and 50 × 200 adds 10000.
                                double currFacade = (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea) * facadeArea;
                                sheat[i - 1] += (Convert.ToDouble(data[solarData_Z0]) / (width * floorHeight)) * currFacade;
                            }
                            catch (Exception e)
                            {
                                RhinoApp.WriteLine("SOLAR: " + e.Message);
                            }
                        }
                    }
                }

                // multiplier for normalised data
                try
                {
                    // Runs once, after all shoeboxes, because the core sums so far are weighted
                    // fractions rather than totals.
                    for (int i = 0; i < 12; i++)
                    {
                        cheat[i] = cheat[i] * bldg.geoProperties.CoreArea;
                        ccool[i] = ccool[i] * bldg.geoProperties.CoreArea;
                        clight[i] = clight[i] * bldg.geoProperties.CoreArea;
                    }
                }
                catch (Exception e)
                {
                    RhinoApp.WriteLine("2: " + e.Message);
                }
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("Cook: " + e.Message);
            }

            // The seven series always appear in this order, with the labels below and monthly J
            // units.
            List<ShoeboxerLib.SimulationResult> results = new List<ShoeboxerLib.SimulationResult>();

            results.Add(new ShoeboxerLib.SimulationResult("Perimeter Heating [J][Month]", zheat.ToList(), ShoeboxerLib.Unit.J, ShoeboxerLib.TimeResolution.Month));
            results.Add(new ShoeboxerLib.SimulationResult("Perimeter Cooling [J][Month]", zcool.ToList(), ShoeboxerLib.Unit.J, ShoeboxerLib.TimeResolution.Month));
            results.Add(new ShoeboxerLib.SimulationResult("Perimeter Lighting [J][Month]", zlight.ToList(), ShoeboxerLib.Unit.J, ShoeboxerLib.TimeResolution.Month));
            results.Add(new ShoeboxerLib.SimulationResult("Perimeter Solar Gains [J][Month]", sheat.ToList(), ShoeboxerLib.Unit.J, ShoeboxerLib.TimeResolution.Month));
            results.Add(new ShoeboxerLib.SimulationResult("Core Heating [J][Month]", cheat.ToList(), ShoeboxerLib.Unit.J, ShoeboxerLib.TimeResolution.Month));
            results.Add(new ShoeboxerLib.SimulationResult("Core Cooling [J][Month]", ccool.ToList(), ShoeboxerLib.Unit.J, ShoeboxerLib.TimeResolution.Month));
            results.Add(new ShoeboxerLib.SimulationResult("Core Lighting [J][Month]", clight.ToList(), ShoeboxerLib.Unit.J, ShoeboxerLib.TimeResolution.Month));

            ShoeboxerLib.GeometricProperties gp = bldg.geoProperties;

            // The building id is built as "groupID:Index".
            return new ShoeboxerLib.BuildingResultsContainer(bldg.RhinoDocID, bldg.groupID + ":" + bldg.Index, bldg.Name, results, gp);
        }

        /// <summary>
        /// Uses the same weighting as cookBuilding3, but with sensible-heating and
        /// lights-electricity headings, solar from beam plus diffuse columns, and one base folder
        /// per shoebox. Weights are looked up by loop counter, so the weight keys must be 0 to n-1.
        /// The perimeter and core lookups are not wrapped in try, so a missing column or a short
        /// file throws out of the method.
        /// </summary>
        public void cookBuilding2(string[] basedir, ShoeboxerLib.Building bldg, out double[] heat, out double[] cool, out double[] light, out double[] solar, out double[] cheat, out double[] ccool, out double[] clight)
        {
            double floorHeight = bldg.geoProperties.Floor2FloorDistanceReal;
            double depth = bldg.Settings.PerimeterOffset;
            double depth_c = bldg.Settings.CoreDepth;
            double width = bldg.Settings.RoomWidth;
            double facadeArea = bldg.geoProperties.FacadeArea;
            Rhino.RhinoApp.WriteLine("depth " + depth.ToString());
            Rhino.RhinoApp.WriteLine("depth_c " + depth_c.ToString());

            double zArea = depth * width;
            double cArea = depth_c * width;
            Rhino.RhinoApp.WriteLine("zArea " + zArea.ToString());
            Rhino.RhinoApp.WriteLine("cArea " + cArea.ToString());

            int n = bldg.shoeboxAreaWeights.Keys.Count;
            heat = new double[12];
            cool = new double[12];
            light = new double[12];
            solar = new double[12];
            cheat = new double[12];
            ccool = new double[12];
            clight = new double[12];

            // weightSum is only logged. The printed CHECK is weightSum / PerimeterArea, which is 1
            // when the weights add up to the perimeter area.
            double weightSum = 0;
            for (int sc = 0; sc < n; sc++)
            {
                RhinoApp.WriteLine("bldg.shoeboxAreaWeights[sc]: " + bldg.shoeboxAreaWeights[sc].ToString());
                weightSum += bldg.shoeboxAreaWeights[sc];
            }

            Rhino.RhinoApp.Write("bldg.PerimeterArea: " + bldg.geoProperties.PerimeterArea.ToString() + " weightSum: " + weightSum.ToString() + " CHECK: " + (weightSum / bldg.geoProperties.PerimeterArea).ToString() + " ");
            RhinoApp.WriteLine();

            for (int sc = 0; sc < n; sc++)
            {
                // Taking the folder per shoebox lets each shoebox use a different run, as
                // cookBestSolution does.
                string currBasedir = basedir[sc];
                string datafile = currBasedir + "/SAMPLE" + sc + "/SAMPLE" + sc + ".csv";
                string path = System.IO.File.ReadAllText(datafile);
                string[] lines = path.Split('\n');
                string[] headings = lines[0].Split(',');

                for (int i = 0; i < 13; i++)
                {

                    if (i != 0)
                    {
                        string[] data = lines[i].Split(',');

                        heat[i - 1] += (Convert.ToDouble(data[getCol(headings, "Z0:Zone Air System Sensible Heating Energy [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[sc];
                        cool[i - 1] += (Convert.ToDouble(data[getCol(headings, "Z0:Zone Air System Sensible Cooling Energy [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[sc];
                        light[i - 1] += (Convert.ToDouble(data[getCol(headings, "ELECTRIC EQUIPMENT#z0#GeneralLights:InteriorLights:Electricity [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[sc];

                        cheat[i - 1] += (Convert.ToDouble(data[getCol(headings, "Z1:Zone Air System Sensible Heating Energy [J](Monthly)")]) / cArea) * (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea);
                        ccool[i - 1] += (Convert.ToDouble(data[getCol(headings, "Z1:Zone Air System Sensible Cooling Energy [J](Monthly)")]) / cArea) * (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea);
                        clight[i - 1] += (Convert.ToDouble(data[getCol(headings, "ELECTRIC EQUIPMENT#z1#GeneralLights:InteriorLights:Electricity [J](Monthly)")]) / cArea) * (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea);

                        double currFacade = (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea) * facadeArea;
                        // Beam and diffuse are added together. Either one that cannot be read logs
                        // a message and contributes 0.
                        double zEnvelope = 0;
                        try
                        {
                            zEnvelope += Convert.ToDouble(data[getColContains(headings, "Z0:Zone Exterior Windows Total Transmitted Beam Solar Radiation Energy")]);
                        }
                        catch
                        {
                            RhinoApp.WriteLine("no dir sol");
                        }
                        try
                        {
                            zEnvelope += Convert.ToDouble(data[getColContains(headings, "Z0:Zone Exterior Windows Total Transmitted Diffuse Solar Radiation Energy ")]);
                        }
                        catch
                        {
                            RhinoApp.WriteLine("no dif sol");
                        }
                        try
                        {
                            solar[i - 1] += (zEnvelope / (width * floorHeight)) * currFacade;
                        }
                        catch
                        {

                        }
                    }
                }
            }

            for (int i = 0; i < 12; i++)
            {
                cheat[i] = cheat[i] * bldg.geoProperties.CoreArea;
                ccool[i] = ccool[i] * bldg.geoProperties.CoreArea;
                clight[i] = clight[i] * bldg.geoProperties.CoreArea;
            }
        }

        /// <summary>
        /// Works like cookBuilding2, but computes facade area from sensor segment lengths. Core
        /// per-area values are averaged over the shoeboxes without weights, multiplied by CoreArea,
        /// and added into heat, cool and light, so those arrays are perimeter plus core. No
        /// separate core arrays are returned.
        /// </summary>
        public void cookBuilding(string[] basedir, ShoeboxerLib.Building bldg, out double[] heat, out double[] cool, out double[] light, out double[] solar)
        {
            double floorHeight = bldg.geoProperties.Floor2FloorDistanceReal;
            double depth = bldg.Settings.PerimeterOffset;
            double depth_c = bldg.Settings.CoreDepth;
            double width = bldg.Settings.RoomWidth;

            double totalFacadeArea = 0;
            for (int i = 0; i < bldg.Floors.Count; i++)
            {
                for (int j = 0; j < bldg.Floors[i].Sensors.Count; j++)
                {
                    // For example, two floors each with sensor segments of 10 and 5 at a floor
                    // height of 3 give 2 × 15 × 3 = 90.
                    totalFacadeArea += (double)bldg.Floors[i].Sensors[j].segmentLength * floorHeight;
                }
            }
            RhinoApp.WriteLine("totalFacadeArea " + totalFacadeArea.ToString());
            double zArea = depth * width;
            double cArea = depth_c * width;

            // Weights are looked up by loop counter, so the keys must be 0 to n-1.
            int n = bldg.shoeboxAreaWeights.Keys.Count;
            heat = new double[12];
            cool = new double[12];
            light = new double[12];
            solar = new double[12];

            // These arrays hold unweighted core per-area sums, divided by n after the loop.
            double[] development_heat = new double[12];
            double[] development_cool = new double[12];
            double[] development_light = new double[12];

            double weightSum = 0;
            for (int sc = 0; sc < n; sc++)
            {
                RhinoApp.WriteLine("bldg.shoeboxAreaWeights[sc]: " + bldg.shoeboxAreaWeights[sc].ToString());
                weightSum += bldg.shoeboxAreaWeights[sc];
                RhinoApp.Write("shoeboxAreaWeights/PerimeterArea: " + Math.Round(bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea, 2).ToString() + " ");
            }
            RhinoApp.Write("bldg.PerimeterArea: " + bldg.geoProperties.PerimeterArea.ToString() + " weightSum: " + weightSum.ToString() + " CHECK: " + (weightSum / bldg.geoProperties.PerimeterArea).ToString() + " ");
            RhinoApp.WriteLine();

            for (int sc = 0; sc < n; sc++)
            {
                string currBasedir = basedir[sc];
                string datafile = currBasedir + "/SAMPLE" + sc + "/SAMPLE" + sc + ".csv";
                string path = System.IO.File.ReadAllText(datafile);
                string[] lines = path.Split('\n');
                string[] headings = lines[0].Split(',');

                for (int i = 0; i < 13; i++)
                {

                    if (i != 0)
                    {
                        string[] data = lines[i].Split(',');

                        heat[i - 1] += (Convert.ToDouble(data[getCol(headings, "Z0:Zone Air System Sensible Heating Energy [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[sc];
                        cool[i - 1] += (Convert.ToDouble(data[getCol(headings, "Z0:Zone Air System Sensible Cooling Energy [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[sc];

                        double currFacade = (bldg.shoeboxAreaWeights[sc] / bldg.geoProperties.PerimeterArea) * totalFacadeArea;
                        double zEnvelope = 0;
                        try
                        {
                            zEnvelope += Convert.ToDouble(data[getColContains(headings, "Z0:Zone Exterior Windows Total Transmitted Beam Solar Radiation Energy")]);
                        }
                        catch
                        {
                            RhinoApp.WriteLine("no dir sol");
                        }
                        try
                        {
                            zEnvelope += Convert.ToDouble(data[getColContains(headings, "Z0:Zone Exterior Windows Total Transmitted Diffuse Solar Radiation Energy ")]);
                        }
                        catch
                        {
                            RhinoApp.WriteLine("no dif sol");
                        }
                        try
                        {
                            solar[i - 1] += (zEnvelope / (width * floorHeight)) * currFacade;
                        }
                        catch
                        {

                        }

                        try
                        {
                            light[i - 1] += (Convert.ToDouble(data[getCol(headings, "ELECTRIC EQUIPMENT#z0#GeneralLights:InteriorLights:Electricity [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[sc];

                        }
                        catch
                        {
                            RhinoApp.WriteLine("no ELECTRIC EQUIPMENT");
                        }



                        // These two lookups are not wrapped in try, so a missing Z1 heating or
                        // cooling column throws out of the method.
                        development_heat[i - 1] += (Convert.ToDouble(data[getCol(headings, "Z1:Zone Air System Sensible Heating Energy [J](Monthly)")]) / cArea);
                        development_cool[i - 1] += (Convert.ToDouble(data[getCol(headings, "Z1:Zone Air System Sensible Cooling Energy [J](Monthly)")]) / cArea);
                        try
                        {
                            development_light[i - 1] += (Convert.ToDouble(data[getCol(headings, "ELECTRIC EQUIPMENT#z1#GeneralLights:InteriorLights:Electricity [J](Monthly)")]) / cArea);
                        }
                        catch
                        {
                        }

                    }
                }
            }

            for (int i = 0; i < 12; i++)
            {
                // For example, a core heat sum of 20 over n = 2 shoeboxes is 10. Times CoreArea
                // 400 gives 4000, added to the perimeter heat.
                heat[i] = heat[i] + (development_heat[i] / n) * bldg.geoProperties.CoreArea;
                cool[i] = cool[i] + (development_cool[i] / n) * bldg.geoProperties.CoreArea;
                light[i] = light[i] + (development_light[i] / n) * bldg.geoProperties.CoreArea;
            }
        }

        /// <summary>
        /// For each shoebox j, reads the run for every ratio in WWRARR_N and sums twelve months of
        /// weighted perimeter heating, cooling and lighting. It keeps the ratio with the smallest
        /// sum for that shoebox. cookBuilding then cooks the building from those chosen folders, a
        /// summary is written to RES_COOKED.csv, and the chosen ratio per shoebox is returned.
        /// </summary>
        public double[] cookBestSolution(string basedir, ShoeboxerLib.Building bldg, out double[] cookedheat, out double[] cookedcool, out double[] cookedlight, out double[] cookedSolar)
        {
            double[] wwraArr = bldg.Settings.WWRARR_N;

            int n = bldg.shoeboxAreaWeights.Keys.Count;
            double zArea = bldg.Settings.PerimeterOffset * bldg.Settings.RoomWidth;

            double[] sheatTotalArr = new double[n];
            double[] sheatCoolArr = new double[n];
            double[] sheatLightArr = new double[n];

            double[] sheatArr = new double[n];
            double[] bestArr = new double[n];
            for (int i = 0; i < n; i++)
            {
                // Starting at MaxValue means the first option read for each shoebox always becomes
                // its current best.
                sheatTotalArr[i] = double.MaxValue;
                sheatCoolArr[i] = double.MaxValue;
                sheatLightArr[i] = double.MaxValue;
                sheatArr[i] = double.MaxValue;
            }

            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < wwraArr.Length; i++)
                {
                    // The ratio is stored as a folder named by its rounded percentage. For
                    // example, 0.4 reads from basedir + "/40".
                    string pathBase = basedir + "/" + (Math.Round(wwraArr[i] * 100)).ToString();

                    string datafile = pathBase + "/SAMPLE" + j + "/SAMPLE" + j + ".csv";
                    string path = System.IO.File.ReadAllText(datafile);
                    string[] lines = path.Split('\n');
                    string[] headings = lines[0].Split(',');

                    double heatTotal = 0;
                    double coolTotal = 0;
                    double lightTotal = 0;

                    for (int k = 0; k < 13; k++)
                    {
                        if (k != 0)
                        {
                            string[] data = lines[k].Split(',');
                            heatTotal += (Convert.ToDouble(data[getCol(headings, "Z0:Zone Air System Sensible Heating Energy [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[j];
                            coolTotal += (Convert.ToDouble(data[getCol(headings, "Z0:Zone Air System Sensible Cooling Energy [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[j];
                            try
                            {
                                lightTotal += (Convert.ToDouble(data[getCol(headings, "ELECTRIC EQUIPMENT#z0#GeneralLights:InteriorLights:Electricity [J](Monthly)")]) / zArea) * bldg.shoeboxAreaWeights[j];
                            }
                            catch
                            {

                            }

                        }
                    }
                    // Only perimeter loads are compared. Solar and core values play no part in the
                    // choice.
                    double total = heatTotal + coolTotal + lightTotal;
                    // The strict comparison keeps the earlier option on ties. If WWRARR_N is
                    // empty, bestArr stays 0 and the folder "0" is used.
                    if (sheatArr[j] > total)
                    {
                        sheatArr[j] = total;
                        bestArr[j] = wwraArr[i];
                    }
                }
            }




            cookedheat = new double[12];
            cookedcool = new double[12];
            cookedlight = new double[12];
            cookedSolar = new double[12];

            string[] res4test = new string[n];
            for (int i = 0; i < n; i++)
            {
                // Points each shoebox at the folder of its chosen ratio, in the per-shoebox form
                // that cookBuilding expects.
                res4test[i] = basedir + "/" + (Math.Round(bestArr[i] * 100)).ToString();
            }

            cookBuilding(res4test, bldg, out cookedheat, out cookedcool, out cookedlight, out cookedSolar);
            string all = "";
            for (int i = 0; i < res4test.Length; i++)
            {
                // Lists the file used for each shoebox, followed by the cooked block.
                all = all + res4test[i] + "/SAMPLE" + i + "/SAMPLE" + i + ".csv\n";
            }
            all += stringifyBuildingRes("best", cookedheat, cookedcool, cookedlight);
            // File.WriteAllText replaces any earlier RES_COOKED.csv in basedir.
            File.WriteAllText(basedir + "\\RES_COOKED.csv", all);

            return bestArr;
        }

    }
}

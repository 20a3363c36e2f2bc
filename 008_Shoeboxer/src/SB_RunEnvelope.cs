/*
 * Takes a city model and attaches solver settings built from the inputs. It then either reloads
 * sensor results from an external mesh file, runs the envelope radiation solve, or reloads the
 * project's .dat results, and on success clusters them and computes shoebox weights. SB_RadCluster
 * holds the work: one of GenCumSkyLoad, the background run or GenCumSkyLoadAllInOne fills in
 * results, and Cluster then shoeboxWeights follow in that order. An external mesh path takes
 * precedence over Run. Whenever no exception occurs, the city and its envelope sensor vectors are
 * output, even if nothing was computed; exceptions become an error message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;


using System.Windows.Forms;
using ShoeboxerLib;
using Grasshopper.Kernel.Types;
using ArchsimLib;

namespace Shoeboxer
{
    ///<summary>Component that runs the envelope radiation analysis and clusters the results.</summary>
    public class SB_RunEnvelope : GH_Component
    {

        /// <summary>
        /// Recreated on every solve for the incoming city.
        /// </summary>
        private SB_RadCluster Solve;


       
        /// <summary>
        /// Empty handler passed to the modal background run as its closing callback.
        /// </summary>
        public void theForm_FormClosing(object sender, FormClosingEventArgs e) { }

        /// <summary>
        /// Initializes a new instance of the SB_RunEnvelope class.
        /// </summary>
        public SB_RunEnvelope()
            : base("RunEnv", "RunEnv", "RunEnv", "Umi", "Shoeboxer")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("City", "C", "City", GH_ParamAccess.item);
            pManager.AddTextParameter("Project name", "Name", "Project Name", GH_ParamAccess.item, "noName");
            pManager.AddTextParameter("Working directory", "Dir", "Working Directory", GH_ParamAccess.item, @"C:\temp");
            pManager.AddTextParameter("Weather file path", "Epw", @"Weather file path as string. Example [C:\EnergyPlusV8-1-0\WeatherData\DEU_Frankfurt.am.Main.106370_IWEC.epw]", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Clustering Schema", "Schema", "Clustering Schema", GH_ParamAccess.item, 1);
                       
            // Named values let the user pick a schema by name. Each maps to its position in
            // Enum.GetValues, the same order SolveInstance uses to turn the integer back into a
            // ClusterSchema.
            var param = pManager[4] as Grasshopper.Kernel.Parameters.Param_Integer;
            var values = Enum.GetValues(typeof(ClusterSchema));
            for (int i = 0; i < values.Length; i++)
            {
                string name = values.GetValue(i).ToString();
                param.AddNamedValue(name, i);
            }
            
            // Default Radiance parameter string, stored unchanged as RADPARAM in the solver
            // settings.
            pManager.AddTextParameter("Settings", "Set", "Settings", GH_ParamAccess.item,"-I -h -dp 2048 -ms 0.063 -ds .2 -dt .05 -dc .75 -dr 3 -st .01 -lr 12 -lw .0005 -ab 2 -ad 2000 -as 500 -ar 500 -aa 0.1");
            pManager.AddBooleanParameter("Starts the simulation", "Run", "Starts the simulation", GH_ParamAccess.item);
            pManager.AddTextParameter("Load external mesh form path", "ExM", "Load mesh form path", GH_ParamAccess.item);
            // Only the external mesh path is optional; every other input must yield data or the
            // solve returns without output.
            pManager[7].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("City", "C", "City");
            pManager.Register_LineParam("Sensors", "s", "Radiation sensors",GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try {
                CityModel city = null;
                GH_ObjectWrapper m = null;
                if (!DA.GetData(0, ref m)) { return; }
                if (m != null)
                {
                    // A wrapper holding anything other than a CityModel ends the solve silently.
                    if (!(m.Value is CityModel)) { return; }
                    city = m.Value as CityModel;
                }

                string projectName = "";
                string projectPath = "";
                string epwPath = "";
                bool run = false;
                string setString = "";
                int clusterSchemaInt = -1;

                // No file path address verification happens before to allow budget solar model modification
                if (!DA.GetData(1, ref projectName)) { return; }
                if (!DA.GetData(2, ref projectPath)) { return; }
                if (!DA.GetData(3, ref epwPath)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "EPW path is missing or invalid"); return; }
                if (!DA.GetData(4, ref clusterSchemaInt)) { return; }
                if (!DA.GetData(5, ref setString)) { return; }
                if (!DA.GetData(6, ref run)) { return; }

                string loadPath = "";
                DA.GetData(7, ref loadPath);

                // The integer indexes the enum value array; an index outside it throws, and the
                // catch reports it as an error.
                ClusterSchema clusterSchema = (ClusterSchema)Enum.GetValues(typeof(ClusterSchema)).GetValue(clusterSchemaInt);

                

                SolverSettingsContainer set = new SolverSettingsContainer();
                set.ProjectDirectory = projectPath;
                set.ProjectName = projectName;
                set.RADPARAM = setString;
                set.WeatherFilePath = epwPath;
                // Tool and library locations are fixed here, not taken from inputs.
                set.DaysimPath = @"C:\umi\Daysim";
                set.RadiancePath = @"C:\umi\Radiance";
                set.RadianceMaterialLib = @"C:\umi\default-libraries\DefaultRadianceLibrary.rad";
                // A new container replaces the one attached earlier, so nothing set on the old
                // one, such as tmSettings, carries over.
                city.setCont = set;

                string projectPath2 = city.setCont.ProjectDirectory + "/" + city.setCont.ProjectName;

                // Creates ProjectDirectory/ProjectName when missing; CreateDirectory also creates
                // any missing parent folders.
                if (!System.IO.Directory.Exists(projectPath2))
                    System.IO.Directory.CreateDirectory(projectPath2);

                Solve = new SB_RadCluster(city);

                // Progress<int> invokes TickProgressBar on the synchronisation context captured at
                // construction (or on the thread pool when there is none), so reports from worker
                // threads reach the bar there.
                IProgress<int> progress = new Progress<int>(Solve.TickProgressBar);

                if (!String.IsNullOrWhiteSpace(loadPath))
                {
                    if (System.IO.File.Exists(loadPath))
                    {
                        Dictionary<string, MeshSerializable> meshes = ArchsimLib.Serialization.Deserialize<Dictionary<string, MeshSerializable>>(System.IO.File.ReadAllText(loadPath));
                        // Results load only when the loaded meshes hold one vertex per envelope
                        // sensor in total. Sensors of 100 + 50 against meshes of 120 + 30 vertices
                        // match; 149 vertices skip all work without a message.
                        if (city.AllBldgs.Select(b => b.EnvelopeFaceSensors.Count).Sum() == meshes.Values.Select(x => x.Vertices.Count).Sum())
                        {

                            Solve.GenCumSkyLoad(meshes, progress);
                            Solve.Cluster(progress.Report);
                            Solve.shoeboxWeights();
                        }
                    }
                }
                else if (run)
                {
                    // The radiation solve runs first; Cluster and shoeboxWeights then work on its
                    // results in that order.
                    Solve.RunOnBackgroundThreadWithProgressBarModal(theForm_FormClosing);
                    Solve.Cluster(progress.Report);
                    Solve.shoeboxWeights();
                }
                else
                {
                    // Without Run or a mesh path, results from a previous run are reused from
                    // <ProjectName>.dat inside the project folder.
                    var meshLoadPath = city.setCont.ProjectDirectory + "\\" + city.setCont.ProjectName + "\\" + city.setCont.ProjectName + ".dat";
                    if (System.IO.File.Exists(meshLoadPath))
                    {
                        // The .dat file must have exactly one line per envelope sensor across all
                        // buildings; otherwise nothing is loaded or clustered.
                        if (city.AllBldgs.Select(b => b.EnvelopeFaceSensors.Count).Sum() == System.IO.File.ReadAllLines(meshLoadPath).Length)
                        {
                            Solve.GenCumSkyLoadAllInOne(progress);
                            Solve.Cluster(progress.Report);
                            Solve.shoeboxWeights();
                        }
                    }
                }


                DA.SetData(0, city);
                DA.SetDataList(1, city.EnvelopeSensorVectors);

            }
            catch (Exception e)
            {
                // For an AggregateException with one inner exception, the inner message is shown;
                // with none or several, the aggregate's own message is shown.
                Exception ef = UnwrapIfSingleAggregatedException(e);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ef.Message);
            }
        }
        // Simplify common case where only one exception was thrown but wrapped by AggregateException.
        private static Exception UnwrapIfSingleAggregatedException(Exception e) => (e as AggregateException)?.InnerExceptions?.Count == 1 ? ((AggregateException)e).InnerExceptions[0] : e;

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Umi_Clustering;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{04f10b44-e547-49d0-8dd5-0001ffb345c0}"); }
        }

    }
}

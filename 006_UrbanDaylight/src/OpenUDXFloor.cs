/*
 * Loads the same kind of .udx file and outputs, for every floor of every building, a solid volume
 * and its cDA and sDA values. Values are placed under branch {i;j}, where i is the building index
 * and j the floor index. The value trees are filled in SolveInstance, and the solids are built
 * separately by getFloorBoxes. Both walk the same nested loops, so matching branches in all three
 * outputs describe the same floor.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;

namespace UrbanDaylight
{
    public class OpenUDXFloor : GH_Component
    {
        public OpenUDXFloor() : base("Floor Results", "Floor", "Reads floor results from file (*.udx)", "UD", "Results") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Path", "P", "Filepath of .udx file", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Floor volumes", "G", "Floor volumes");
            pManager.Register_GenericParam("Floor average cDA", "Cda", "Floor average cDA");
            pManager.Register_GenericParam("Floor average sDA", "Sda", "Floor average sDA");
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //udx file path
            string filepath = "";

            // If no path is connected, the solve ends with no outputs.
            if (!DA.GetData(0, ref filepath)) return;

            string udxMessage = System.IO.File.ReadAllText(filepath);
            // An empty file is treated as having no results and nothing is parsed.
            if (udxMessage == "")
                return;

            var simres = UrbanDaylightLib.SimulationResult.FromXml(udxMessage);

            var floorCDATree = new DataTree<double>();
            var floorSDATree = new DataTree<double>();
            var floorBoxTree = new DataTree<Brep>();

            for (int i = 0; i < simres.BuildingResults.Count; i++)
            {
                for (int j = 0; j < simres.BuildingResults[i].FloorResults.Count; j++)
                {

                    // Each floor gets its own branch holding a single value, so every branch of
                    // the cDA and sDA outputs has exactly one item.
                    var path = new Grasshopper.Kernel.Data.GH_Path(i, j);
                    floorCDATree.Add(simres.BuildingResults[i].FloorResults[j].CDA, path);
                    floorSDATree.Add(simres.BuildingResults[i].FloorResults[j].SDA, path);
                }
            }


            // The tree created above is replaced by the one getFloorBoxes returns.
            floorBoxTree = getFloorBoxes(simres);
            DA.SetDataTree(0, floorBoxTree);
            DA.SetDataTree(1, floorCDATree);
            DA.SetDataTree(2, floorSDATree);
        }
        /// <summary>
        /// Builds one Brep per floor through VolumeSolid and files it under the same {i;j} path
        /// that SolveInstance uses for that floor's cDA and sDA.
        /// </summary>
        private static DataTree<Brep> getFloorBoxes(UrbanDaylightLib.SimulationResult simres)
        {
            var outTree = new DataTree<Brep>();
            for (int i = 0; i < simres.BuildingResults.Count; i++)
            {
                for(int j = 0; j < simres.BuildingResults[i].FloorResults.Count; j++)
				{
                    // Whatever VolumeSolid returns, including null, is added unchanged, so the
                    // branch count stays equal to the floor count.
                    Brep tempBrep = simres.BuildingResults[i].FloorResults[j].VolumeSolid();
                    var path = new Grasshopper.Kernel.Data.GH_Path(i, j);
                    outTree.Add(tempBrep, path);
                }
            }
            return outTree;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.displayBOX;
        public override Guid ComponentGuid => new Guid("{F522BDD7-3F98-4074-A216-CFD813991438}");
    }
}

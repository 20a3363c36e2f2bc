/*
 * Loads a .udx file and outputs per-floor sensor data: the floor mesh, its sensor points, and
 * centroid and vertex cDA and sDA arrays. Each floor of each building becomes branch {i;j}, where
 * i is the building index and j the floor index. Every tree receives that floor's data under the
 * same path, so the branches of all six outputs line up floor by floor. The parsed result is only
 * read; nothing is computed beyond converting the stored mesh to a Rhino Mesh.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;

namespace UrbanDaylight
{
    public class OpenUDXSen : GH_Component
    {
        public OpenUDXSen() : base("Sensor Results", "Sensor", "Reads sensor results from file (*.udx)", "UD", "Results") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Path", "P", "Filepath of .udx file", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("FloorMesh", "M", "Floor geometry");
            pManager.Register_GenericParam("Sen", "S", "Sensor points");
            pManager.Register_GenericParam("Sensor cDA", "Scda", "Sensor cDA");
            pManager.Register_GenericParam("Vertex cDA", "Vcda", "Vertex cDA");
            pManager.Register_GenericParam("Sensor sDA", "Ssda", "Sensor sDA");
            pManager.Register_GenericParam("Vertex sDA", "Vsda", "Vertex sDA");
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //udx file path
            string filepath = "";

            // If no path is connected, the solve ends with nothing set.
            if (!DA.GetData(0, ref filepath)) return;

            string udxMessage = System.IO.File.ReadAllText(filepath);
            // An empty file ends the solve before XML parsing.
            if (udxMessage == "")
                return;

            var simres = UrbanDaylightLib.SimulationResult.FromXml(udxMessage);


            var cCDATree = new DataTree<double>();
            var cSDATree = new DataTree<double>();
            var vCDATree = new DataTree<double>();
            var vSDATree = new DataTree<double>();
            var outpts = new DataTree<Point3d>();
            var floorMesh = new DataTree<Mesh>();

            for (int i = 0; i < simres.BuildingResults.Count; i++)
            {
                for (int j = 0; j < simres.BuildingResults[i].FloorResults.Count; j++)
                {
                    // These arrays are read straight from the floor result and are not checked
                    // against the number of sensor points or mesh vertices.
                    double[] cCDA = simres.BuildingResults[i].FloorResults[j].CentroidCDA;
                    double[] cSDA = simres.BuildingResults[i].FloorResults[j].CentroidSDA;
                    double[] vCDA = simres.BuildingResults[i].FloorResults[j].VertexCDA;
                    double[] vSDA = simres.BuildingResults[i].FloorResults[j].VertexSDA;

                    var tempPoints = simres.BuildingResults[i].FloorResults[j].Mesh.Sensors;
                    // toMesh converts the stored floor mesh into a Rhino Mesh for output; Sensors
                    // supplies the points added beside it.
                    Mesh tempFloorMesh = simres.BuildingResults[i].FloorResults[j].Mesh.toMesh();


                    // The same path is shared by all six trees, so branch {i;j} in every output
                    // describes floor j of building i.
                    var path = new GH_Path(i, j);
                    //sen
                    floorMesh.Add(tempFloorMesh, path);
                    // AddRange puts every element of a floor's array into that floor's single
                    // branch, so the branch lengths follow the array lengths.
                    outpts.AddRange(tempPoints, path);
                    cCDATree.AddRange(cCDA, path);
                    cSDATree.AddRange(cSDA, path);
                    vCDATree.AddRange(vCDA, path);
                    vSDATree.AddRange(vSDA, path);
                }
                
            }
            // Indices follow the output registration order, where Vertex cDA comes before Sensor
            // sDA, so the trees are passed in a different order from their declarations.
            DA.SetDataTree(0, floorMesh);
            DA.SetDataTree(1, outpts);
            DA.SetDataTree(2, cCDATree);
            DA.SetDataTree(3, vCDATree);
            DA.SetDataTree(4, cSDATree);
            DA.SetDataTree(5, vSDATree);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.unbox;
        public override Guid ComponentGuid => new Guid("{4A8A6E2C-9B5D-4DF2-B38F-257A6ECA9D7C}");
    }
}

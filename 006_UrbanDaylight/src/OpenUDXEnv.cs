/*
 * Loads a .udx simulation result file given by path, parses it with
 * UrbanDaylightLib.SimulationResult.FromXml and publishes per-building envelope geometry, sensor
 * points and radiation, plus floor-area-weighted cDA and sDA averages. A first pass over
 * BuildingResults fills four data trees whose branch {i} is the building index. A second pass
 * walks each building's FloorResults to build per-building averages and one overall average across
 * all buildings. Both passes use the same building order, so list item i and tree branch {i} refer
 * to the same building.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace UrbanDaylight
{
    public class OpenUDXEnv : GH_Component
    {
        /// <summary>
        /// Base arguments are the component name, nickname, description, tab "UD" and panel
        /// "Results".
        /// </summary>
        public OpenUDXEnv() : base("Envelope Results", "Envelope", "Reads envelope results from file (*.udx)", "UD", "Results") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Path", "P", "Filepath of .udx file", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // SolveInstance writes outputs by position, so this registration order fixes indices 0
            // to 7 used there.
            pManager.Register_GenericParam("Envelope mesh", "M", "Envelope mesh");
            pManager.Register_GenericParam("Envelope sensor points", "S", "Envelope sensor points");
            pManager.Register_GenericParam("Sensor point radiation", "Srad", "Sensor point radiation");
            pManager.Register_GenericParam("Vertex radiation", "Vrad", "Vertex radiation");
            pManager.Register_GenericParam("Building average cDA", "Bcda", "Building average cDA");
            pManager.Register_GenericParam("Building average sDA", "Bsda", "Building average sDA");
            // Despite the "Group" label, these two outputs each receive one number: the average
            // over every floor of every building.
            pManager.Register_GenericParam("Group average cDA", "Gcda", "Group average cDA");
            pManager.Register_GenericParam("Group average sDA", "Gsda", "Group average sDA");
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filepath = "";
            // With no path supplied, the component stops and all outputs stay empty.
            if (!DA.GetData(0, ref filepath)) return;

            string udxMessage = System.IO.File.ReadAllText(filepath);
            // An empty file ends the solve before parsing, leaving the outputs unset.
            if (udxMessage == "")
                return;

            var simres = UrbanDaylightLib.SimulationResult.FromXml(udxMessage);

            List<double> BcdaList = new List<double>();
            List<double> BsdaList = new List<double>();
            double gCDA = 0;
            double gSDA = 0;
            double gFloorArea = 0;

            // Each tree gets one branch per building, so branch {i} of the mesh, points and
            // radiation outputs describe the same building.
            var meshTree = new Grasshopper.DataTree<Mesh>();
            var ptTree = new Grasshopper.DataTree<Point3d>();
            var sRadTree = new Grasshopper.DataTree<double>();
            var vRadTree = new Grasshopper.DataTree<double>();

            for (int i = 0; i < simres.BuildingResults.Count; i++)
            {
                var path = new Grasshopper.Kernel.Data.GH_Path(i);
                meshTree.Add(simres.BuildingResults[i].Envelope.toMesh(), path);
                ptTree.AddRange(simres.BuildingResults[i].Envelope.Sensors, path);
                sRadTree.AddRange(simres.BuildingResults[i].EnvelopeSensorRadiation, path);
                vRadTree.AddRange(simres.BuildingResults[i].EnvelopeVertexRadiation, path);
            }

            // Averages are weighted by floor area: floors of area 100 with cDA 0.5 and area 300
            // with cDA 0.9 give (50 + 270) / 400 = 0.8.
            for (int i = 0; i < simres.BuildingResults.Count; i++)
            {
                // These totals restart for each building, while gFloorArea, gCDA and gSDA keep
                // accumulating across all buildings.
                double floorAreaTotal = 0;
                double floorAreaCdaTotal = 0;
                double floorAreaSdaTotal = 0;
                for (int j = 0; j < simres.BuildingResults[i].FloorResults.Count; j++)
                {
                    floorAreaTotal += simres.BuildingResults[i].FloorResults[j].FloorArea;
                    gFloorArea += simres.BuildingResults[i].FloorResults[j].FloorArea;

                    gCDA += simres.BuildingResults[i].FloorResults[j].FloorArea * simres.BuildingResults[i].FloorResults[j].CDA;
                    floorAreaCdaTotal += simres.BuildingResults[i].FloorResults[j].FloorArea * simres.BuildingResults[i].FloorResults[j].CDA;

                    floorAreaSdaTotal += simres.BuildingResults[i].FloorResults[j].FloorArea * simres.BuildingResults[i].FloorResults[j].SDA;
                    gSDA += simres.BuildingResults[i].FloorResults[j].FloorArea * simres.BuildingResults[i].FloorResults[j].SDA;
                }
                // A building with no floors, or with floor areas summing to zero, divides 0 by 0
                // and adds NaN.
                BcdaList.Add(floorAreaCdaTotal / floorAreaTotal);
                BsdaList.Add(floorAreaSdaTotal / floorAreaTotal);
            }
            // gCDA and gSDA hold area-weighted sums until here; dividing by the total floor area
            // turns them into the overall averages.
            gCDA /= gFloorArea;
            gSDA /= gFloorArea;

            DA.SetDataTree(0, meshTree);
            DA.SetDataTree(1, ptTree);
            DA.SetDataTree(2, sRadTree);
            DA.SetDataTree(3, vRadTree);
            // List position i matches building index i and branch {i} of the trees above.
            DA.SetDataList(4, BcdaList);
            DA.SetDataList(5, BsdaList);
            DA.SetData(6, gCDA);
            DA.SetData(7, gSDA);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.envrad;
        public override Guid ComponentGuid => new Guid("{F231780C-0485-4EDD-888C-ED079E2B65D2}");
    }
}

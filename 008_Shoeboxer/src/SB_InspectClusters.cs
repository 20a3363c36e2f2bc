/*
 * Unpacks a CityModel into three trees that show its sensor layout: reference sensor points, floor
 * sensor points and each floor sensor's cluster ID. SolveInstance walks every building group, then
 * each group's buildings and their floors, and reads sensors in that nested order. Group and
 * building reference sensors go into one tree. Floor sensor points and IDs are filled in step, so
 * those two trees line up item by item.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using ShoeboxerLib;

namespace Shoeboxer
{
    public class SB_InspectClusters : GH_Component
    {
        public SB_InspectClusters() : base("Inspect Clusters", "Clusters", "InspectClusters", "Umi", "Inspectors") { }        

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("City", "C", "City", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Centroids", "Cen", "Centroids");
            pManager.Register_GenericParam("Points", "Pts", "Points");
            pManager.Register_GenericParam("Cluster", "Cl", "Cluster");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            CityModel city = null;
            GH_ObjectWrapper co = null;
            if (!DA.GetData(0, ref co))
                return;
            // A wired item whose value is not a CityModel ends the solve with nothing output.
            if (co != null)
            {
                if (!(co.Value is CityModel))
                    return;
                city = co.Value as CityModel;
            }

            Dictionary<int, List<Point3d>> Clusters = new Dictionary<int, List<Point3d>>();

            DataTree<int> IDs = new DataTree<int>();
            DataTree<Point3d> PSs = new DataTree<Point3d>();
            DataTree<Point3d> GroupPSs = new DataTree<Point3d>();
            for (int n = 0; n < city.BuildingGroups.Count; n++)
            {
                if (city.BuildingGroups[n].refSensors != null)
                {
                    for(int np = 0; np < city.BuildingGroups[n].refSensors.Length; np++)
                    {
                        // Group reference points are branched by the group's position n in
                        // BuildingGroups, while building reference points below use b.Index, so
                        // both kinds of path share one tree and can land on the same branch
                        // number.
                        GroupPSs.Add(city.BuildingGroups[n].refSensors[np].node, new GH_Path(n));
                    }
                }
                foreach (Building b in city.BuildingGroups[n].Buildings)
                {
                    if (b.refSensors != null)
                    {
                        for(int np = 0; np < b.refSensors.Length; np++)
                        {
                            GroupPSs.Add(b.refSensors[np].node, new GH_Path(b.Index));
                        }
                    }

                    for (int i = 0; i < b.Floors.Count; i++)
                    {
                        for (int j = 0; j < b.Floors[i].Sensors.Count; j++)
                        {
                            int ClusterID = b.Floors[i].Sensors[j].CLUSTERID;
                            Point3d pt = b.Floors[i].Sensors[j].node;

                            // Point and ID are added together under the group's path, so item k of
                            // the Points branch is the sensor whose cluster is item k of the
                            // Cluster branch.
                            IDs.Add(ClusterID, new GH_Path(n));
                            PSs.Add(pt, new GH_Path(n));
                        }
                    }
                }

            }

            // The Centroids output carries the group and building reference sensor points gathered
            // above.
            DA.SetDataTree(0, GroupPSs);
            DA.SetDataTree(1, PSs);
            DA.SetDataTree(2, IDs);

        }

        protected override System.Drawing.Bitmap Icon
        { get { return null; } }
        public override Guid ComponentGuid { get { return new Guid("{d0801329-0416-4418-bae7-0ceffa9b6ba8}"); } }

    }
}

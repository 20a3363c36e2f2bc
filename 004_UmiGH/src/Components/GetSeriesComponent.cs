/*
 * Looks up named data series for a list of Rhino geometry in an Umi database and returns them as
 * Grasshopper trees of numbers, units and resolutions. SolveInstance reads the geometry, the
 * database wrapper and the series names, turns each geometry's reference id into a string, and
 * asks the database interface for the matching objects. ObjectIdOrderer sorts those objects back
 * into the input's order. Each requested series that an object holds then fills one branch in all
 * three trees. If any input is missing, the solve ends with no outputs set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Umi.Core;
using UmiGH.Properties;

namespace UmiGH.Components
{
    public class GetSeriesComponent : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GetSeriesComponent class.
        /// </summary>
        public GetSeriesComponent()
          : base("Get Data", "Get Data", "Retrieve Umi data from database", "Umi", "Database")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Object", "Obj", "The UMI object", GH_ParamAccess.list);
            pManager.AddGenericParameter("Database", "Db", "Umi SqlLite Date Base", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "Name", "The series name", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Data", "Data", "The series chosen", GH_ParamAccess.tree);
            pManager.AddTextParameter("Units", "Units", "The series units", GH_ParamAccess.tree);
            pManager.AddTextParameter("Resolution", "Res", "The series resolution", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var rhinoGeometry = new List<IGH_GeometricGoo>();
            if (!DA.GetDataList(0, rhinoGeometry))
                return;

            DatabaseGoo dbGoo = null;
            // The wrapper can be null even when GetData succeeds, so both conditions are checked
            // before its interface is used.
            if (!DA.GetData(1, ref dbGoo) || dbGoo == null)
                return;

            var seriesNames = new List<string>();
            if (!DA.GetDataList(2, seriesNames))
                return;

            // Ids are kept as strings because both the database lookup and the orderer key objects
            // by string id.
            var rhinoIds = rhinoGeometry.Select(o => o.ReferenceID.ToString()).ToList();

            // Sorting restores the order of the Obj input so that branch indices line up with it.
            // The orderer throws if the database returns an id that was not in this list.
            var umiObjects = dbGoo.Value.Interface.GetObjects(seriesNames, rhinoIds)
                .OrderBy(x => x.Id, new ObjectIdOrderer(rhinoIds)).ToList();

            var dataTree = new GH_Structure<GH_Number>();
            var unitsTree = new GH_Structure<GH_String>();
            var resolutionTree = new GH_Structure<GH_String>();
            // Branch paths are {i;j}: i is the object's position in the Obj input, j is the series'
            // position in the Name input. For example, the second name's series of the first object
            // lands in {0;1}; a series an object lacks leaves its branch out.
            for (var i = 0; i < umiObjects.Count; i++)
            {
                var umiObject = umiObjects[i];
                for (var dataIndex = 0; dataIndex < seriesNames.Count; dataIndex++)
                {
                    if (!umiObject.Data.TryGetValue(seriesNames[dataIndex], out var series))
                        continue;
                    // IndexOf gives the first position of the id, so geometry repeated in Obj
                    // shares the branch of its first occurrence.
                    var branch = new GH_Path(rhinoIds.IndexOf(umiObject.Id), dataIndex);
                    var doubles = series.Data.Select(x => new GH_Number(x));
                    dataTree.AppendRange(doubles, branch);

                    // Each branch gets every value of the series but only one units string and one
                    // resolution string, so Units and Res hold one item per branch.
                    unitsTree.Append(new GH_String(series.Units), branch);
                    resolutionTree.Append(new GH_String(series.Resolution), branch);
                }
            }
            DA.SetDataTree(0, dataTree);
            DA.SetDataTree(1, unitsTree);
            DA.SetDataTree(2, resolutionTree);
        }

        protected override Bitmap Icon
        {
            get
            {
                return (Resources.Umi_Read);
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{42579773-cd18-43ff-a86a-27e6a8d43a19}"); }
        }

        /// <summary>
        /// Orders ids by their position in the input list. Duplicate input ids take the position of
        /// their first occurrence.
        /// </summary>
        private class ObjectIdOrderer : IComparer<string>
        {
            private readonly Dictionary<string, int> idIndexes;

            public ObjectIdOrderer(IEnumerable<string> objectIds)
            {
                // Example: the input a, b, a gives a→0 and b→1, so a sorts before b.
                this.idIndexes = objectIds.Select((id, index) => new { Id = id, Index = index })
                    .GroupBy(x => x.Id)
                    .ToDictionary(g => g.Key, g => g.First().Index);
            }

            /// <summary>
            /// An id absent from the map cannot be ranked, so the comparison throws instead of
            /// guessing a place. The ArgumentException propagates out of the sort in SolveInstance.
            /// </summary>
            public int Compare(string x, string y)
            {
                if (!this.idIndexes.TryGetValue(x, out int xIndex))
                    throw new ArgumentException($"Cannot order object with ID {x}, because it was not in the original set to order", nameof(x));
                if (!this.idIndexes.TryGetValue(y, out int yIndex))
                    throw new ArgumentException($"Cannot order object with ID {y}, because it was not in the original set to order", nameof(y));

                return Comparer<int>.Default.Compare(xIndex, yIndex);
            }
        }
    }
}

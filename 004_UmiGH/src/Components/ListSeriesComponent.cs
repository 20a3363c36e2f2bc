/*
 * Lists every series name held in an Umi database. SolveInstance takes the database wrapper from
 * its single input and writes the interface's series names to the output list, and sets nothing
 * when the input has no data.
 */
using System;

using Grasshopper.Kernel;

using UmiGH.Properties;

namespace UmiGH.Components
{
    public class ListSeriesComponent : GH_Component
    {
        public ListSeriesComponent()
          : base("List Series", "List Series", "List the series stored in an umi database", "Umi", "Database")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Database", "Db", "An interface to an umi database", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Series", "Series", "A list of series names storied in the database", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DatabaseGoo db = null;
            if (!DA.GetData(0, ref db))
                return;

            // The names come straight from the wrapped interface, so their order and contents are
            // whatever that interface returns.
            DA.SetDataList(0, db.Value.Interface.GetAllSeriesNames());
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{BEF152DA-B76E-4743-8D9D-A3631C9D5CF5}"); }
        }
    }
}

/*
 * Creates an Umi database wrapper for a file path and sends it downstream as a DatabaseGoo.
 * SolveInstance reads the path by parameter name, stops on an empty path, and wraps a new
 * UmiDatabaseInterface built for that path.
 */
using System;
using System.IO;

using Grasshopper.Kernel;

using UmiGH.Properties;

namespace UmiGH.Components
{
    public class NewDatabaseComponent : GH_Component
    {

        public NewDatabaseComponent()
          : base("New Database", "New Db", "Creates new Sqlite database", "Umi", "Database")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default is a file named UmiTempDb.sqlite3 in the user's temporary folder.
            // GetTempPath ends in a directory separator, so plain concatenation yields a valid
            // path.
            pManager.AddTextParameter("Path", "Path", "Database file path", GH_ParamAccess.item, Path.GetTempPath() + "UmiTempDb.sqlite3");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DataBase", "Db", "Umi SqlLite Date Base", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string path = null;
            if (!DA.GetData("Path", ref path))
                return;

            if (String.IsNullOrEmpty(path))
                return;

            var goo = new DatabaseGoo(new Umi.Core.UmiDatabaseInterface(path));

            DA.SetData("DataBase", goo);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return (Resources.Umi_DataBase);
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{0eb056ea-6ee6-4d99-a5e0-ed9b75e29049}"); }
        }
    }
}

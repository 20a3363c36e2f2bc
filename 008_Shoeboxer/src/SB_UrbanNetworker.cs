/*
 * Grasshopper component that assembles a city network model from Building objects, blockage Breps
 * and ambient Breps. Each solve first adopts a Library held by another networker or builder in the
 * document and merges an optional library input into it. It then builds a scene from every
 * building envelope plus the context geometry and passes everything to SB_MakeNetwork.Run. It
 * outputs the model, the flat building list and the library, and Write and Read keep the library
 * as JSON in the saved file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Data;
using Grasshopper.Kernel.Special;
using ShoeboxerLib;
using ShoeboxerLib.Extensions;

namespace Shoeboxer
{
    public class SB_UrbanNetworker : GH_Component
    {
        /// <summary>
        /// Starts as the default library. It may be replaced by a shared library during solving or
        /// by the one stored in the file on Read.
        /// </summary>
        public ArchsimLib.Library Library = ArchsimLib.LibraryDefaults.loadDefualtLibrary();

        public SB_UrbanNetworker()
          : base("Urban Model Network", "Urban Model",
              "Assemble Urban Model and Building Relations"
            , "Umi", "Shoeboxer")
        {
        }

        // This method is called when the component is asked to compute something
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // First, get library pointer
            GH_Document doc = this.OnPingDocument();
            // The returned object is the other component's own Library, so the Import further down
            // changes that shared instance as well.
            ArchsimLib.Library l = LibrarySync.getDocLibraryPointer(this.InstanceGuid, doc);
            if (l != null)
                this.Library = l;


            ShoeboxerLib.CityModel model;
            List<ShoeboxerLib.Building> buildings = new();
            List<Brep> blockage = new();
            List<Brep> ambient = new();

            // Get Buildings
            List<GH_ObjectWrapper> bldg = new List<GH_ObjectWrapper>();
            // Without building input the solve ends with no outputs set.
            if (!DA.GetDataList(0, bldg))
                return;
            if (bldg.Count > 0)
            {
                foreach (GH_ObjectWrapper o in bldg)
                {
                    // A single non-Building item stops the whole solve, with no message and no
                    // outputs.
                    if (!(o.Value is ShoeboxerLib.Building))
                        return;
                    ShoeboxerLib.Building gh_typ = o.Value as ShoeboxerLib.Building;
                    buildings.Add(gh_typ);
                }
            }

            DA.GetDataList(1, blockage);
            DA.GetDataList(2, ambient);

            GH_ObjectWrapper l_wrap = null;
            DA.GetData(3, ref l_wrap);

            // dynamic defers the toJSON lookup to run time, so any object exposing that method is
            // accepted as library input.
            dynamic o_l = null;
            if (l_wrap != null)
                o_l = l_wrap.Value;
            if (o_l != null)
            {
                string json = o_l.toJSON();


                // if we have empty entires - ignore!
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // so now we have a new library - let's initialize a library class
                    ArchsimLib.Library new_lib = new();
                    try
                    {
                        // If parsing throws, new_lib keeps the empty instance created above, so it
                        // is still non-null and still imported.
                        new_lib = ArchsimLib.Library.fromJSON(json);
                    }
                    catch
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid library input");
                    }

                    // we need to cover all of our bases, just in case
                    if (new_lib != null)
                    {
                        this.Library.Import(new_lib);
                    }
                }
            }

            // CreateScene comes from ShoeboxerLib.Extensions. The scene combines each building's
            // EnvBrep with the blockage and ambient Breps, while Run also receives the blockage
            // list on its own.
            var ambient_mesh = buildings.Select(b => b.EnvBrep).Concat(blockage).Concat(ambient).CreateScene();

            model = ShoeboxerLib.SB_MakeNetwork.Run(buildings, blockage, ambient_mesh, this.Library, () => { });

            #region outputs
            DA.SetData(0, model);

            DA.SetDataList(1, buildings);
            // Outputs the merged library, so downstream components receive the result of the
            // import.
            DA.SetData(2, this.Library);
            #endregion

        }
        #region custom UI
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building Data Collection", "Bldg", string.Format("..."), GH_ParamAccess.list);
            pManager.AddBrepParameter("Blockage", "Blk", "Blockage Geometry: Volumetric representation (Brep) of neighbouring Buildings", GH_ParamAccess.list);
            pManager.AddBrepParameter("Ambient", "Amb", "Ambient Geometry: Like ground, trees, etc", GH_ParamAccess.list);
            pManager.AddGenericParameter("Library", "Library", "Library", GH_ParamAccess.item);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;

            // Flatten collapses each data tree into a single branch, so all buildings and context
            // go into one model per solve.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager[1].DataMapping = GH_DataMapping.Flatten;
            pManager[2].DataMapping = GH_DataMapping.Flatten;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Urban Model", "City", string.Format("Data collection of Buildings and context"));
            pManager.Register_GenericParam("Buildings", "Bldg", string.Format("Buildings [Flat structure]"));
            pManager.Register_GenericParam("Library", "Library", "Library");
        }
        #endregion

        #region I/O
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            try
            {
                // Saved under the key Library. Any serialization error is swallowed so the base
                // component data is still written.
                if (Library != null)
                    writer.SetString("Library", Library.toJSON());
            }
            catch { }
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            try
            {
                // A missing or blank entry keeps the default library. The outer catch absorbs
                // errors from reading the key itself, and a parse failure only adds a warning.
                string l = reader.GetString("Library");
                if (!string.IsNullOrWhiteSpace(l))
                {
                    try
                    {
                        this.Library = ArchsimLib.Library.fromJSON(l);
                    }
                    catch
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Could not read Library saved in the GH file");
                    }
                }
            }
            catch { }
            return base.Read(reader);
        }
        #endregion

        public override Guid ComponentGuid
        {
            // Must equal LibrarySync.UrbanNetworkerID, which is how the scan recognises this
            // component when sharing libraries.
            get { return new Guid("1BA7F9C9-1798-433A-BD66-44A1BD80874C"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Umi_City;
            }
        }
    }
}

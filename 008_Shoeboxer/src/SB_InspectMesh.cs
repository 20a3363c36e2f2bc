/*
 * Colours each building's envelope mesh by its sensor radiation values and writes all the meshes
 * to disk. SolveInstance finds the largest radValue across every building's envelope sensors. For
 * each building it then scales every value against that maximum, adds one vertex colour per
 * sensor, and outputs the mesh and the raw values under the building's Index. The coloured meshes,
 * keyed by RhinoDocID, are serialized into a .meshx file in the project directory before the
 * outputs are set.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using ShoeboxerLib;
using ArchsimLib;
using System.IO;
using System.Linq;

namespace Shoeboxer
{
    public class SB_InspectMesh : GH_Component
    {
        public SB_InspectMesh() : base("Analyze Mesh", "Analyze Mesh", "Analyze Mesh", "Umi", "Inspectors") { }        

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("City", "C", "City", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Mesh", "M", "Mesh");
            pManager.Register_GenericParam("Values", "V", "Values");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            CityModel city = null;
            GH_ObjectWrapper co = null;
            if (!DA.GetData(0, ref co))
                return;
            if (co != null)
            {
                if (!(co.Value is CityModel))
                    return;
                city = co.Value as CityModel;
            }


            Dictionary<string, MeshSerializable> DicMesh = new Dictionary<string, MeshSerializable>();

            DataTree<Mesh> MESH = new DataTree<Mesh>();
            DataTree<double> RESULTS = new DataTree<double>();

            //Max value
            double MaxValue = city.AllBldgs.SelectMany(b => b.EnvelopeFaceSensors).Select(v => v.radValue).Max();

            //Get sensor colours for mesh
            foreach (Building building in city.AllBldgs)
            {
                // The mesh is changed in place, so clearing first keeps repeated solves from
                // appending a second set of colours to the same mesh.
                building.EnvMeshFaces.VertexColors.Clear();
                foreach (SBVertex pq in building.EnvelopeFaceSensors)
                {
                    RESULTS.Add(pq.radValue, new GH_Path(building.Index));
                    // This normalizes the value to 0–1 for the colour ramp: with a maximum of 200,
                    // a value of 50 gives 0.25.
                    double val = pq.radValue / MaxValue;
                    // A zero maximum gives NaN or infinity here, and negative values fall below
                    // the ramp, so all of these are mapped to 0.
                    if (val < 0 || double.IsNaN(val) || double.IsInfinity(val))
                        val = 0;

                    building.EnvMeshFaces.VertexColors.Add(UD_Color.GetTriColour(val, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED));

                }
                
                MESH.Add(building.EnvMeshFaces, new GH_Path(building.Index));

                // Only the first building with a given RhinoDocID is stored; later duplicates are
                // still coloured and output but are not written to the file.
                if (!DicMesh.ContainsKey(building.RhinoDocID))
                {
                    DicMesh.Add(building.RhinoDocID, new MeshSerializable(building.EnvMeshFaces, building.EnvelopeFaceSensors));
                }
            }

            string meshmem = Serialization.Serialize(DicMesh);
            // The path is the project directory and the project name joined with a slash, plus the
            // .meshx extension; WriteAllText overwrites any existing file of that name.
            File.WriteAllText(city.setCont.ProjectDirectory + "/" + city.setCont.ProjectName + ".meshx", meshmem);

            DA.SetDataTree(0, MESH);
            DA.SetDataTree(1, RESULTS);

        }

        protected override System.Drawing.Bitmap Icon
        { get { return null; } }
        public override Guid ComponentGuid { get { return new Guid("{af48be4b-1676-4152-8db3-19802c05520e}"); } }

    }
}

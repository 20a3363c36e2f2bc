/*
 * Reads a list of geometric objects, a database wrapper, a key, a series name and a number tree.
 * It pairs each object with one tree branch in order and builds one UmiObject per pair holding a
 * single data series, identified by the object's reference id. All pairs are stored in one
 * StoreData call, then the same database wrapper is passed out so later components can run after
 * the write. A missing required input ends the solve without a message, while a branch count
 * unequal to the object count raises an error.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Umi.Core;

namespace UmiGH.Components;

public class StoreSeriesComponent : GH_Component
{
  public StoreSeriesComponent()
    : base("Store Series", "StoreSeries", "Store an UMI chosen series", "Umi", "Database")
  {
  }

  protected override void RegisterInputParams(GH_InputParamManager pManager)
  {
    pManager.AddGeometryParameter("Object", "Obj", "The UMI object" , GH_ParamAccess.list);
    pManager.AddGenericParameter("DataBase", "Db", "Umi SqlLite Date Base", GH_ParamAccess.item);
    pManager.AddTextParameter("Key", "Key", "The UMI chosen key", GH_ParamAccess.item);
    pManager.AddTextParameter("Name", "Name", "The series name", GH_ParamAccess.item);
    pManager.AddNumberParameter("Data", "Data", "The series chosen", GH_ParamAccess.tree);
    pManager.AddTextParameter("Units", "Units", "The series units", GH_ParamAccess.item, null);
    pManager.AddTextParameter("Resolution", "Res", "The series resolution", GH_ParamAccess.item, null);

    // Units and Resolution default to null and may be left unconnected, in which case the series
    // carries null for both.
    pManager[5].Optional = pManager[6].Optional = true;
  }

  protected override void RegisterOutputParams(GH_OutputParamManager pManager)
  {
    pManager.AddGenericParameter("DataBase", "Db", "Umi SqlLite Date Base", GH_ParamAccess.item);
  }

  protected override void SolveInstance(IGH_DataAccess DA)
  {
    DatabaseGoo? db = null;
    if (!DA.GetData("DataBase", ref db) || db is null)
      return;

    List<IGH_GeometricGoo> objs = new();
    if (!DA.GetDataList("Object", objs) || !objs.Any())
      return;

    string? key = null;
    if (!DA.GetData("Key", ref key) || string.IsNullOrEmpty(key))
      return;

    string? name = null;
    if (!DA.GetData("Name", ref name) || string.IsNullOrEmpty(name))
      return;

    string? units = null;
    DA.GetData("Units", ref units);

    string? res = null;
    DA.GetData("Resolution", ref res);

    // A tree holding a single branch with a single null item is treated as no data and ends the
    // solve.
    if (!DA.GetDataTree("Data", out GH_Structure<GH_Number> data) || (data.Branches.Count == 1 && data.Branches[0].Count == 1 && data.Branches[0][0] is null))
      return;

    // Branch i belongs to object i, so for example three objects need exactly three branches.
    if (data.Branches.Count != objs.Count)
    {
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The object count and series count do not match");
      return;
    }

    var umiObjs = objs.Zip(data.Branches, (obj, d) =>
    {
      UmiDataSeries series = new()
      {
        Name = name,
        Data = d.Select(n => n.Value).ToArray(),
        Units = units,
        Resolution = res
      };

      string id = obj.ReferenceID.ToString();

      // Each object gets its own UmiObject containing exactly one series, and the first argument
      // is passed as null.
      return UmiObject.Create(null, id, Enumerable.Repeat(series, 1));
    });

    // Zip is lazy, so the series are only built here when ToArray enumerates the pairs.
    db.Value!.Interface.StoreData(umiObjs.ToArray());
    DA.SetData(0, db);
  }

  protected override Bitmap? Icon => Properties.Resources.Umi_Write;

  public override Guid ComponentGuid => new("{a5e58d4c-02f6-47f6-9619-a5be682fd758}");
}

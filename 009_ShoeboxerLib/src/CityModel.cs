/*
 * Holds the city's building groups together with the shared scene mesh and library. The
 * serializable form keeps only the solver settings, the library and the converted groups, so
 * blockage, ambient shading and the scene mesh are not saved. LoadBatchfromWorkingDir reads every
 * .citx file found anywhere below a folder, in the order NumericComparer gives their paths. Files
 * that deserialize to null are dropped. CityModel flattens its groups into AllBldgs once, at
 * construction, and exposes sensor positions and normals as lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArchsimLib;
using ArchsimLib.Objects;
using Rhino.Geometry;
using Umi.Energy.Shoeboxer;

namespace ShoeboxerLib;

[Serializable]
public class serializableCityModel
{
    public SolverSettingsContainer setCont;

    public Library projectLibrary = LibraryDefaults.resetLibrary();

    public List<BuildingGroupSerializable> BuildingGroups = new List<BuildingGroupSerializable>();

    public serializableCityModel()
    {
    }

    public serializableCityModel(CityModel c)
    {
        setCont = c.setCont;
        projectLibrary = c.projectLibrary;
        foreach (BuildingGroup buildingGroup in c.BuildingGroups)
        {
            BuildingGroups.Add(new BuildingGroupSerializable(buildingGroup));
        }
    }

    public static List<serializableCityModel> LoadBatchfromWorkingDir(string dir)
    {
        // AllDirectories includes .citx files in nested folders as well as the top one.
        string[] files = Directory.GetFiles(dir, "*.citx", SearchOption.AllDirectories);
        NumericComparer comparer = new NumericComparer();
        Array.Sort(files, comparer);
        List<serializableCityModel> list = new List<serializableCityModel>();
        string[] array = files;
        foreach (string text in array)
        {
            serializableCityModel serializableCityModel = fromJSON(File.ReadAllText(text));
            if (serializableCityModel != null)
            {
                list.Add(serializableCityModel);
            }
        }
        return list;
    }

    public static serializableCityModel? fromJSON(string json)
    {
        return Serialization.Deserialize<serializableCityModel>(json);
    }

    public string toJSON()
    {
        return Serialization.Serialize(this);
    }
}

public class CityModel
{
    public List<BuildingGroup> BuildingGroups;

    public List<Brep> Blockage;

    public List<Brep> AmbientShadingGeo;
    public Library projectLibrary = LibraryDefaults.resetLibrary();
    public SolverSettingsContainer setCont;
    public Mesh sceneMesh;
    public CityModel(List<BuildingGroup> _BuildingGroups, Mesh completeScene, Library library)
    {
        projectLibrary = library;
        BuildingGroups = _BuildingGroups;
        // Null groups and null buildings are skipped. The list is built only here, so buildings
        // added to BuildingGroups later are not in AllBldgs.
        AllBldgs = BuildingGroups.Where((BuildingGroup g) => g != null).SelectMany((BuildingGroup g) => g.Buildings).Where((Building b) => b != null).ToList();
        sceneMesh = completeScene;
    }

    public List<Building> AllBldgs { get; }

    /// <summary>
    /// Re-evaluated on each enumeration. Each line starts at the sensor point shifted by its offset
    /// and runs along n, so the line's length equals the length of n.
    /// </summary>
    public IEnumerable<Line> EnvelopeSensorVectors => (from s in AllBldgs.SelectMany((Building b) => b.EnvelopeFaceSensors)
                                                       select new Line(s.pt + s.offset, s.n));

    /// <summary>
    /// Same as above for group reference sensors, with each line starting at the node and running
    /// along the normal.
    /// </summary>
    public IEnumerable<Line> RefSensorVectors => from s in BuildingGroups.SelectMany((BuildingGroup g) => g.refSensors)
                                                 select new Line(s.node, s.normal);
}

/*
 * A flat, serializable copy of a building. Name, index, group tag, settings and geometric
 * properties are assigned directly. The shoebox area weights are copied entry by entry into a
 * dictionary of its own, and floors and reference sensors are converted one at a time. A null
 * sensor list leaves refSensors empty.
 */
using System;
using System.Collections.Generic;

namespace ShoeboxerLib;

[Serializable]
public class BuildingSerializable
{
    public BuilderSettingsContainer Settings;

    public string Name = "unnamed";

    public string RhinoDocID = "notReferenced";

    public int Index = -1;

    public string groupID = "";

    public GeometricProperties geoProperties = new GeometricProperties();

    public Dictionary<int, double> shoeboxAreaWeights = new Dictionary<int, double>();

    public List<SerializableFloorPlan> Floors = new List<SerializableFloorPlan>();

    public List<SensorSerializable> refSensors = new List<SensorSerializable>();

    public BuildingSerializable()
    {
    }

    public BuildingSerializable(Building b)
    {
        Name = b.Name;
        RhinoDocID = b.RhinoDocID;
        Index = b.Index;
        groupID = b.groupID;
        Settings = b.Settings;
        geoProperties = b.geoProperties;
        // Copied key by key, so later edits to the building's weight dictionary do not reach this
        // one.
        foreach (int key in b.shoeboxAreaWeights.Keys)
        {
            shoeboxAreaWeights.Add(key, b.shoeboxAreaWeights[key]);
        }
        foreach (FloorPlan floor in b.Floors)
        {
            Floors.Add(new SerializableFloorPlan(floor));
        }
        if (b.refSensors == null)
        {
            return;
        }
        foreach (Sensor refSensor in b.refSensors)
        {
            refSensors.Add(new SensorSerializable(refSensor));
        }
    }
}

/*
 * Converts a building group into a plain form for serialization, turning each building, thermal
 * model and reference sensor into its serializable counterpart in the same order. A null thermal
 * model list is rejected with an exception. A null sensor array simply leaves refSensors empty.
 * The parameterless constructor serves deserialization.
 */
using System;
using System.Collections.Generic;
using ArchsimLib;
using ArchsimLib.Objects;

namespace ShoeboxerLib;

[Serializable]
public class BuildingGroupSerializable
{
    public string groupID = "";

    public List<SensorSerializable> refSensors = new List<SensorSerializable>();

    public List<BuildingSerializable> Buildings = new List<BuildingSerializable>();

    public List<ThermalModelSerializable> ThermalModels = new List<ThermalModelSerializable>();

    public BuildingGroupSerializable()
    {
    }

    public BuildingGroupSerializable(BuildingGroup bg)
    {
        if (bg.ThermalModels == null)
        {
            throw new ArgumentException("The passed-in building group has a null thermal model set", "bg");
        }
        groupID = bg.groupID;
        foreach (Building building in bg.Buildings)
        {
            Buildings.Add(new BuildingSerializable(building));
        }
        foreach (ThermalModel thermalModel in bg.ThermalModels)
        {
            ThermalModels.Add(new ThermalModelSerializable(thermalModel));
        }
        // Returning here is safe because buildings and models are already copied at this point.
        if (bg.refSensors == null)
        {
            return;
        }
        foreach (Sensor sensor in bg.refSensors)
        {
            refSensors.Add(new SensorSerializable(sensor));
        }
    }
}

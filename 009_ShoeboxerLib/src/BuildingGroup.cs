/*
 * Groups buildings by their group tag. For each group, it turns an area-weighted average of the
 * buildings' geometry into shoebox thermal models, one for each pair of reference sensor and
 * window ratio listed for that sensor's facing. sortTaggedBuildings creates the groups. refSensors
 * must be filled before BuildThermalModel_PerOrientation_AVERAGED_GEOPROP runs, because the
 * default empty array yields no models. Each model writes its IDF input to a folder named after
 * the group, the sensor index and the ratio tag. ClusterModel later finds a sensor's model through
 * the SAMPLE<index> project name set during that build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArchsimLib;
using ArchsimLib.Objects;
using Rhino;
using Rhino.Geometry;
using Umi.Energy.Shoeboxer;

namespace ShoeboxerLib;

public class BuildingGroup
{
	public string groupID = "none";

    public List<Building> Buildings;

    /// <summary>
    /// Holds the result of the most recent build. The build replaces it with a new list each time,
    /// and it is left empty if the build as a whole fails.
    /// </summary>
    public List<ThermalModel> ThermalModels = new List<ThermalModel>();

    /// <summary>
    /// Buckets buildings by groupID, and each distinct tag becomes one group holding its buildings
    /// in input order. For example, tags A, B, A give group A with two buildings and group B with
    /// one. A null groupID makes the dictionary lookup throw.
    /// </summary>
    public static List<BuildingGroup> sortTaggedBuildings(List<Building> AllBldgs)
    {
        Dictionary<string, List<Building>> dictionary = new Dictionary<string, List<Building>>();
        for (int i = 0; i < AllBldgs.Count; i++)
        {
            if (!dictionary.ContainsKey(AllBldgs[i].groupID))
            {
                dictionary.Add(AllBldgs[i].groupID, new List<Building>());
                dictionary[AllBldgs[i].groupID].Add(AllBldgs[i]);
            }
            else
            {
                dictionary[AllBldgs[i].groupID].Add(AllBldgs[i]);
            }
        }
        List<BuildingGroup> list = new List<BuildingGroup>();
        List<string> list2 = dictionary.Keys.ToList();
        for (int j = 0; j < list2.Count; j++)
        {
            list.Add(new BuildingGroup(list2[j], dictionary[list2[j]]));
        }
        return list;
    }

    /// <summary>
    /// Each sensor's orientation selects which window-ratio array is used. Its index i becomes the
    /// SAMPLE&lt;i&gt; project name and folder of its models.
    /// </summary>
    public Sensor[] refSensors = new Sensor[0];

    /// <summary>A model's tag: its window ratio in percent, so 0.4 becomes "40" and 0.285 "28.5".</summary>
    public static string WwrTag(double wwr) => Math.Round(wwr * 100.0, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// The model of a cluster id: SAMPLE&lt;id&gt;, built from the reference sensor of that index (the first window
    /// ratio's model).
    /// </summary>
    public ThermalModel ClusterModel(int clusterId) => ThermalModels.First(t => t.settings.LaunchSettings.PROJNAME == "SAMPLE" + clusterId);

    /// <summary>
    /// Copies the list, so later changes to the caller's list do not change the group's membership.
    /// </summary>
    public BuildingGroup(string id, List<Building> _Buildings)
    {
        groupID = id;
        Buildings = new List<Building>(_Buildings);
    }

    /// <summary>
    /// All models share one averaged geometry and settings cloned from the first building. With
    /// throwOnException false, a model that fails is logged and skipped. A failure outside the
    /// per-model step is logged too and leaves ThermalModels empty.
    /// </summary>
    public void BuildThermalModel_PerOrientation_AVERAGED_GEOPROP(SolverSettingsContainer settings, Mesh scene, Library library, bool throwOnException = false)
    {
        GeometricProperties geometricProperties = new GeometricProperties();
        double num = 0.0;
        // Weights each building by its perimeter plus core area. Floor areas 100 and 300 with
        // facade areas 50 and 150 give (50·100 + 150·300) / 400 = 125.
        foreach (Building building in Buildings)
        {
            double num2 = building.geoProperties.PerimeterArea + building.geoProperties.CoreArea;
            num += num2;
            geometricProperties.Floor2FloorDistanceReal += building.geoProperties.Floor2FloorDistanceReal * num2;
            geometricProperties.FacadeArea += building.geoProperties.FacadeArea * num2;
            geometricProperties.CoreArea += building.geoProperties.CoreArea * num2;
            geometricProperties.BaseArea += building.geoProperties.BaseArea * num2;
            geometricProperties.AdiabaticArea += building.geoProperties.AdiabaticArea * num2;
            geometricProperties.RoofArea += building.geoProperties.RoofArea * num2;
            geometricProperties.PerimeterArea += building.geoProperties.PerimeterArea * num2;
        }
        // With no buildings the divisor is 0 and each average becomes NaN (0/0). Buildings[0]
        // below then throws inside the try.
        geometricProperties.Floor2FloorDistanceReal /= num;
        geometricProperties.FacadeArea /= num;
        geometricProperties.CoreArea /= num;
        geometricProperties.BaseArea /= num;
        geometricProperties.AdiabaticArea /= num;
        geometricProperties.RoofArea /= num;
        geometricProperties.PerimeterArea /= num;
        // Ratios are derived only after every average has been divided out.
        geometricProperties.CalculateRatios();
        try
        {
            // Cleared first, so an exception below leaves an empty set rather than models from an
            // earlier run.
            ThermalModels = new List<ThermalModel>();
            BuilderSettingsContainer buildSettings = Buildings[0].Settings.Clone();
            buildSettings.isValid();
            buildSettings.PerimeterSettings.isValid();
            buildSettings.CoreSettings.isValid();
            // Both zone multipliers are set to 1.0 on the cloned settings used for every model of
            // the group.
            buildSettings.PerimeterSettings.ZoneMultiplier = 1.0;
            buildSettings.CoreSettings.ZoneMultiplier = 1.0;
            double[] wWRARR_N = buildSettings.WWRARR_N;
            double[] wWRARR_E = buildSettings.WWRARR_E;
            double[] wWRARR_S = buildSettings.WWRARR_S;
            double[] wWRARR_W = buildSettings.WWRARR_W;
            List<ThermalModel> list = new List<ThermalModel>();
            // Base folder. A model's full folder is
            // <ProjectDirectory>/<ProjectName>/eplus/<groupID>/SAMPLE<i>/<tag>.
            string text = settings.ProjectDirectory + "/" + settings.ProjectName + "/eplus";
            for (int i = 0; i < refSensors.Length; i++)
            {
                double[] array = null;
                if (refSensors[i].Orient == Orientation.North)
                {
                    array = wWRARR_N;
                }
                if (refSensors[i].Orient == Orientation.East)
                {
                    array = wWRARR_E;
                }
                if (refSensors[i].Orient == Orientation.South)
                {
                    array = wWRARR_S;
                }
                if (refSensors[i].Orient == Orientation.West)
                {
                    array = wWRARR_W;
                }
                // An orientation that matches none of the four throws here. This is outside the
                // per-model try, so it ends the whole build, not just this sensor.
                if (array == null)
                {
                    throw new InvalidOperationException("The sensor orientation was not a known direction");
                }
                // The visible-surface shading mesh depends only on the sensor, so it is built once
                // and reused for every window ratio of that sensor.
                Mesh mesh = Shading.getVisibleSurfsMesh(refSensors[i].node, refSensors[i].normal, 200.0, buildSettings.HorizontalShadingDiv, buildSettings.VerticalShadingDiv, scene, false);
                for (int j = 0; j < array.Length; j++)
                {
                    try
                    {
                        ThermalModel thermalModel = MakeShoeboxModels.shoeboxes_RoofAdjAreaRatios4(refSensors[i], array[j], buildSettings, geometricProperties, mesh, throwOnException);
                        // Each model gets its own clone of the solver's model settings, so the
                        // WORKDIR and PROJNAME set below belong to this model alone.
                        thermalModel.settings = settings.tmSettings.Clone();
                        ThermalModel thermalModel2 = thermalModel;
                        // The tag also names the folder.
                        thermalModel2.tag = WwrTag(array[j]);
                        thermalModel.settings.LaunchSettings.WORKDIR = text + "/" + groupID + "/SAMPLE" + i + "/" + thermalModel.tag;
                        thermalModel.settings.LaunchSettings.PROJNAME = "SAMPLE" + i;
                        string value = thermalModel.getIDFstring(library);
                        value += ShadingObject.shadingToIDF(thermalModel.ShadingGeometry);
                        Directory.CreateDirectory(thermalModel.settings.LaunchSettings.WORKDIR);
                        // Every ratio of sensor i writes a file named SAMPLE<i>.idf, kept apart
                        // only by the tag folder. For example, .../SAMPLE0/40/SAMPLE0.idf and
                        // .../SAMPLE0/60/SAMPLE0.idf.
                        File.WriteAllText(thermalModel.settings.LaunchSettings.WORKDIR + "/" + thermalModel.settings.LaunchSettings.PROJNAME + ".idf", value);
                        // A model is kept only after its IDF file has been written.
                        list.Add(thermalModel);
                    }
                    catch (Exception ex) when (!throwOnException)
                    {
                        RhinoApp.WriteLine("BuildThermalModel per refsensor failed: " + ex.Message);
                    }
                }
            }
            // Published only once the loops finish, so a partial list never replaces ThermalModels
            // after an abort.
            ThermalModels = list;
            RhinoApp.WriteLine("bg tm: " + ThermalModels.Count);
        }
        catch (Exception ex2) when (!throwOnException)
        {
            RhinoApp.WriteLine("BuildThermalModel failed: " + ex2.Message);
        }
    }
}

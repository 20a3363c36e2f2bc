/*
 * Turns EnergyPlus .eso sensor output into named time series for a building, as dictionaries from
 * an output name to a list of values. The cluster methods load one model for each key of the
 * building's shoeboxAreaWeights and scale every sensor series by that key's area weight. They then
 * add series that share a tag across clusters. The per-building methods read the single model at
 * the building's Index without weighting. In every method, series that fall on the same key are
 * summed position by position, so they must share length and time step.
 */
using Rhino;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ArchsimLib;

namespace ShoeboxerLib
{
    public class SB_Results
    {
        /// <summary>
        /// Result keys are the tags as spelled in the .eso file, while matching against the
        /// selectors ignores case. An empty weight dictionary gives an empty result.
        /// </summary>
        public static Dictionary<string, List<double>> cookBuildingSimpleOri(Building bldg, BuildingGroup bg, ZoneResSelectorSettings selectors)
        {
            Dictionary<string, List<double>> res = new Dictionary<string, List<double>>();

            // Each key in shoeboxAreaWeights is a cluster id.
            foreach (var shoeboxCoordIndex in bldg.shoeboxAreaWeights.Keys.ToList())
            {

                // The path is WORKDIR/PROJNAME.eso of the cluster's model, so that simulation must
                // already have written its output there.
                var tm = bg.ClusterModel(shoeboxCoordIndex);
                var EsoResults = ArchsimLib.EsoReader.LoadEsoFile(tm.settings.LaunchSettings.WORKDIR + "/" + tm.settings.LaunchSettings.PROJNAME + ".eso", tm).Values.ToList();

                // Both filter sets are uppercased so that a selector key or zone ID matches
                // whatever case the .eso file uses.
                HashSet<string> outputToCook = new HashSet<string>();
                foreach (var output in selectors.output2Display)
                {
                    outputToCook.Add(output.key.ToUpper());
                }
                HashSet<string> selectedZones = new HashSet<string>();
                foreach (string zone in selectors.zoneIDs)
                {
                    selectedZones.Add(zone.ToUpper());
                }


                foreach (var r in EsoResults)
                {
                    // Perimeter zones are scaled by the cluster weight alone, and any other zone
                    // by weight / PerimeterArea * CoreArea, evaluated left to right. For example,
                    // weight 10, perimeter area 200 and core area 100 give 10 / 200 * 100 = 5.
                    // This rewrites r.values in place, so the loop below sums weighted values.
                    if (r.typ == EsoReader.esoType.sensor)
                    {
                        //numbers on energy needs to be multiplied here
                       
                        if (r.zone.ToUpper().Contains("PERIM"))
                                r.values = r.values.Select(x => x * bldg.shoeboxAreaWeights[shoeboxCoordIndex]).ToList();
                        else
                            r.values = r.values.Select(x=>x*((bldg.shoeboxAreaWeights[shoeboxCoordIndex])/bldg.geoProperties.PerimeterArea*bldg.geoProperties.CoreArea)).ToList();

                    }


                }


                foreach (var eso in EsoResults)
                {
                    if (eso.typ == EsoReader.esoType.sensor)
                        if (selectedZones.Contains(eso.zone.ToUpper()) && outputToCook.Contains(eso.tag.ToUpper()))
                        {
                            // The first series for a tag is stored as is. Later ones replace it
                            // with a new list of element-wise sums, indexed over the stored list,
                            // so [1, 2] then [3, 4] give [4, 6].
                            if (!res.ContainsKey(eso.tag))
                                res.Add(eso.tag, eso.values);
                            else
                                res[eso.tag] = res[eso.tag].Select((x, i) => x + eso.values[i]).ToList(); //All shoeboxes are added - a sum.
                        }
                }


            }

            return res;
        }

        /// <summary>
        /// Applies the same weighting and summing as the Building overload. Here the model is found
        /// by the PROJNAME "SAMPLE" plus the key, and no zone filter applies, so every zone's
        /// series with a selected tag enters the sum.
        /// </summary>
        public static Dictionary<string, List<double>> cookBuildingSimpleOri(BuildingSerializable bldg, BuildingGroupSerializable bg, ZoneResSelectorSettings selectors)
        {
            Dictionary<string, List<double>> res = new Dictionary<string, List<double>>();

            foreach (var shoeboxCoordIndex in bldg.shoeboxAreaWeights.Keys.ToList())
            {

                // First throws if no thermal model carries that project name.
                var tm = bg.ThermalModels.First(t => t.settings.LaunchSettings.PROJNAME == "SAMPLE" + shoeboxCoordIndex);
                var EsoResults = ArchsimLib.EsoReader.LoadEsoFile(tm.settings.LaunchSettings.WORKDIR + "/" + tm.settings.LaunchSettings.PROJNAME + ".eso", tm).Values.ToList();

                HashSet<string> outputToCook = new HashSet<string>();
                foreach (var output in selectors.output2Display)
                {
                    outputToCook.Add(output.key.ToUpper());
                }

                foreach (var r in EsoResults)
                {
                    if (r.typ == EsoReader.esoType.sensor)
                    {
                        //numbers on energy needs to be multiplied here

                        if (r.zone.ToUpper().Contains("PERIM"))
                            r.values = r.values.Select(x => x * bldg.shoeboxAreaWeights[shoeboxCoordIndex]).ToList();
                        else
                            r.values = r.values.Select(x => x * ((bldg.shoeboxAreaWeights[shoeboxCoordIndex]) / bldg.geoProperties.PerimeterArea * bldg.geoProperties.CoreArea)).ToList();

                    }


                }

                foreach (var eso in EsoResults)
                {
                    if (eso.typ == EsoReader.esoType.sensor)
                        if (outputToCook.Contains(eso.tag.ToUpper()))
                        {
                            if (!res.ContainsKey(eso.tag))
                                res.Add(eso.tag, eso.values);
                            else
                                res[eso.tag] = res[eso.tag].Select((x, i) => x + eso.values[i]).ToList(); //All shoeboxes are added - a sum.
                        }
                }


            }

            return res;
        }


        /// <summary>
        /// Reads only the thermal model at the building's Index and applies no area weighting. It
        /// keeps zones apart by keying on zone and tag.
        /// </summary>
        public static Dictionary<string, List<double>> cookBuildingPerBuildingSeparatedResults(Building bldg, BuildingGroup bg, ZoneResSelectorSettings selectors)
        {
            Dictionary<string, List<double>> res = new Dictionary<string, List<double>>();
            

            var tm = bg.ThermalModels[bldg.Index];
            var EsoResults = ArchsimLib.EsoReader.LoadEsoFile(tm.settings.LaunchSettings.WORKDIR + "/" + tm.settings.LaunchSettings.PROJNAME + ".eso", tm).Values.ToList();

            HashSet<string> outputToCook = new HashSet<string>();
            foreach (var output in selectors.output2Display)
            {
                outputToCook.Add(output.key.ToUpper());
            }

            HashSet<string> selectedZones = new HashSet<string>();
            foreach (string zone in selectors.zoneIDs)
            {
                selectedZones.Add(zone.ToUpper());
            }


            foreach (var eso in EsoResults)
            {
                if (eso.typ == EsoReader.esoType.sensor)
                    if (  selectedZones.Contains(eso.zone.ToUpper()) && outputToCook.Contains(eso.tag.ToUpper()) )
                    {
                        // This key repeats only when the file holds several sensor series for the
                        // same zone and tag, and those are summed.
                        string headerName = eso.zone + "_" + eso.tag;
                        if (!res.ContainsKey(headerName))
                            res.Add(headerName, eso.values);
                        else
                            res[headerName] = res[headerName].Select((x, i) => x + eso.values[i]).ToList(); //Matching results are added - a sum.
                    }
            }



            return res;
        }




        /// <summary>
        /// Takes every sensor series of the model at the building's Index, with no selector filter,
        /// and sums all zones sharing a tag into one series.
        /// </summary>
        public static Dictionary<string, List<double>> cookBuildingPerBuilding(BuildingSerializable bldg, BuildingGroupSerializable bg)
        {
            Dictionary<string, List<double>> res = new Dictionary<string, List<double>>();

            var tm = bg.ThermalModels[bldg.Index];
            var EsoResults = ArchsimLib.EsoReader.LoadEsoFile(tm.settings.LaunchSettings.WORKDIR + "/" + tm.settings.LaunchSettings.PROJNAME + ".eso", tm).Values.ToList();


            foreach (var eso in EsoResults)
            {


                if (eso.typ == EsoReader.esoType.sensor)
                {
                    if (!res.ContainsKey(eso.tag))
                        res.Add(eso.tag, eso.values);
                    else
                        res[eso.tag] = res[eso.tag].Select((x, i) => x + eso.values[i]).ToList(); //Matching results are added - a sum.
                }
            }

            return res;
        }
    }
}

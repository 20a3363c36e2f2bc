/*
 * Defines serializable containers for simulation output. SimulationResult pairs a labelled series
 * of values with its unit and time resolution. BuildingResultsContainer gathers a building's
 * results with its identifiers and geometric properties, and converts to and from JSON through
 * ArchsimLib.Serialization.
 */
using System;
using System.Collections.Generic;
using ArchsimLib;

namespace ShoeboxerLib
{
    [Serializable]
    public class SimulationResult
    {
        public string label;
        public List<double> values;
        public Unit unit;
        public TimeResolution res;
        public SimulationResult() { }
        public SimulationResult(string _label, List<double> _values, Unit _unit, TimeResolution _res)
        {
            this.label = _label;
            this.values = _values;
            this.unit = _unit;
            this.res = _res;
        }
    }

    /// <summary>
    /// Holds the entire list of results of all simulations, geometries, and shading methods requested of the solver.
    /// </summary>
    [Serializable]
    public class BuildingResultsContainer
    {
        public string RhinoDocID;
        public string BuildingID;
        public string BuildingName;
        public List<SimulationResult> results; 
        public GeometricProperties Geometry;
        /// <summary>
        /// The parameterless constructor leaves results null, whereas the one-argument constructor
        /// below starts it as an empty list ready for adding.
        /// </summary>
        public BuildingResultsContainer() { }
        public BuildingResultsContainer(string _buildingID)
        {
            this.BuildingID = _buildingID;
            this.results = new List<SimulationResult>();
        }

        /// <summary>
        /// Stores the given results list itself rather than a copy, so later changes to that list
        /// show up here.
        /// </summary>
        public BuildingResultsContainer(string _RhinoDocID, string _buildingID, string Name, List<SimulationResult> _results, GeometricProperties _Geometry)
        {
            this.RhinoDocID = _RhinoDocID;
            this.BuildingID = _buildingID;
            this.results = _results;
            this.Geometry = _Geometry;
            this.BuildingName = Name;
        }

       
        public static BuildingResultsContainer fromJSON(string json)
        {
            return ArchsimLib.Serialization.Deserialize<BuildingResultsContainer>(json);
        }

        public string toJSON()
        {
            return ArchsimLib.Serialization.Serialize(this);
        }
    }

    


}

/*
 * Holds the project-wide settings read from the project-settings JSON file: cost and carbon
 * factors, simulation switches and comfort thresholds. Each property's initializer matches its
 * DefaultValue attribute, so a settings object built by the constructor and one read from JSON
 * that leaves a key out hold the same value. FromFile never throws on a bad file; it falls back to
 * a fresh default instance and records why in the warnings collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;
using Umi.RhinoServices;

namespace Umi.RhinoServices
{
    public class ProjectSettings
    {
        public bool GenerateHourlyEnergyResults { get; set; }

        /// <summary>
        /// With DefaultValueHandling.Populate, a key missing from the JSON is filled from this
        /// attribute.
        /// </summary>
        [DefaultValue(false)]
        public bool IsEnergySimulationBatched { get; set; }

        /// <summary>
        /// A null path skips reading and yields defaults without adding any warning.
        /// </summary>
        internal static ProjectSettings FromFile(string path, ICollection<string> warnings)
        {
            if (path != null)
            {
                try
                {
                    string settingsText = File.ReadAllText(path);
                    var jsonSerializerSettings = new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate };
                    // A file holding only "null" deserializes to null; throwing here sends that
                    // case into the catch below, so it gets the same warning and default fallback
                    // as unreadable or malformed JSON.
                    return JsonConvert.DeserializeObject<ProjectSettings>(settingsText, jsonSerializerSettings) ?? throw new Exception("the settings could not be deserialized");
                }
                catch (Exception ex)
                {
                    // Only the exception message is kept; the caller decides how to show the
                    // collected warnings.
                    warnings.Add("The project settings could not be loaded and have been reset to default (" + ex.Message + ")");
                }
            }

            // Reached for a null path and after any failure, so the caller always gets an
            // instance.
            return new ProjectSettings();
        }

        [DefaultValue(0.256)]
        public double ElectricityCarbon { get; set; } = 0.256;

        [DefaultValue(0.23)]
        public double ElectricityDollars { get; set; } = 0.23;

        [DefaultValue(0.232)]
        public double GasCarbon { get; set; } = 0.232;

        [DefaultValue(0.05)]
        public double GasDollars { get; set; } = 0.05;

        [DefaultValue(18)]
        public double GroundTemperatureInDegreesCelsius { get; set; } = 18d;

        [DefaultValue(0.296)]
        public double OilCarbon { get; set; } = 0.296;

        [DefaultValue(0.08)]
        public double OilDollars { get; set; } = 0.08;

        [DefaultValue(50)]
        public int MaxEnergySimulationBatchSize { get; set; } = 50;

        [DefaultValue(false)]
        public bool ThermalComfortEnabled { get; set; }

        [DefaultValue(50)]
        public double ThermalComfortBuildingArea { get; set; } = 50d;

        [DefaultValue(26)]
        public double ThermalComfortTemperatureThreshold { get; set; } = 26d;

        [DefaultValue(2.77)]
        public double WaterCarbon { get; set; } = 2.77;

        [DefaultValue(1.83)]
        public double WaterCost { get; set; } = 1.83;

        [DefaultValue(false)]
        public bool SaveIdfModelsInUmiBundle { get; set; }

        [DefaultValue(true)]
        public bool PreliminaryDaylightingAnalysis { get; set; } = true;

        [DefaultValue(0.5)]
        public double ShoeboxRatio { get; set; } = 0.5;

        /// <summary>
        /// An array default is allowed in an attribute because it is a constant expression; the
        /// initializer builds a separate array for each instance.
        /// </summary>
        [DefaultValue(new double[] { 0, 0 })]
        public double[] OriginalProjectedOrigin { get; set; } = new double[] { 0, 0 };
    }
}

/*
 * Keeps the last set of amenity destinations and returns it as this provider's project data,
 * stored as JSON in the project's auxiliary files. Loading a project resets the set and then reads
 * the file if one exists. Saving converts the current sinks, replaces the set in memory and writes
 * the file. No per-building feature properties are supplied.
 */
using System;
using System.Collections.Generic;
using Umi.Mobility.Amenities;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Summarization;
using Umi.RhinoServices.Context;

using System.Linq;
using Umi.Mobility.GeoJson;

using Newtonsoft.Json;
using System.IO;

namespace Umi.Mobility
{
	public class SummaryProvider : ISummaryProvider
	{
        public const String DestinationSetFilename = "last-used-mobility-destinations.json";

        AmenityFeatureCollection lastDestinations = new AmenityFeatureCollection();
       
        public IEnumerable<string> FeaturePropertyKeys => Enumerable.Empty<string>();
		public string Name => "mobilityDestinations";

		public IEnumerable<FeatureProperty> FeatureProperties(IEnumerable<IUmiBuilding> featureComponents, UmiContext context)
		{
			return new FeatureProperty[0];
		}

        public void LoadNewProject(UmiContext project)
        {
            lastDestinations = new AmenityFeatureCollection();
            // Any failure while reading or deserializing is swallowed. In that case the empty
            // collection created above stays in place.
            try
            {
                var filepath = project.AuxiliaryFiles.GetFullPath(DestinationSetFilename);
                if (File.Exists(filepath))
                {
                    var destText = File.ReadAllText(filepath);
                    lastDestinations = JsonConvert.DeserializeObject<AmenityFeatureCollection>(destText);
                }
            }
            catch
            { }
        }

        internal void SaveDestinations(UmiContext project, Dictionary<Amenity, IList<TripSink>> sinks)
        {
            // The in-memory set is replaced before the file is written, so ProjectData reflects it
            // even if storing the file throws.
            lastDestinations = AmenityFeatureCollection.FromSinkSet(sinks);
            project.AuxiliaryFiles.StoreText(DestinationSetFilename, JsonConvert.SerializeObject(lastDestinations));
        }

        public object ProjectData(UmiContext context)
            => this.lastDestinations;
    }
}

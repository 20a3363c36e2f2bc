/*
 * Holds per-building daylight results and stores them as XML in the project's auxiliary files.
 * Setting Buildings rebuilds cDA and sDA lookups keyed by parsed Guid. Current is shared
 * process-wide, and every assignment raises CurrentResultsUpdated. Sets are loaded from the file,
 * trimmed to existing buildings, merged with new simulation output and turned into UMI objects for
 * export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UrbanDaylightLib;
using Umi.Core;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;

namespace Umi.Daylight
{
	[Serializable]
	public class ResultSet
	{
		public ResultSet()
		{
			// An empty array still runs the setter, so both lookups are empty dictionaries, not
			// null.
			Buildings = new BuildingResults[0];
		}

		public ResultSet(IEnumerable<BuildingResults> buildings)
		{
			Buildings = buildings.ToArray();
		}

		private static ResultSet current = new ResultSet();
		public static event EventHandler CurrentResultsUpdated;
		public static ResultSet Current
		{
			get => current;
			internal set
			{
				current = value;
				NotifyCurrentResultsUpdated();
			}
		}


		private BuildingResults[] buildings;
		public BuildingResults[] Buildings
		{
			get => buildings;
			set
			{
				// The setter also runs when XML is deserialized. Guid.Parse throws on an ID that
				// is not a Guid, and ToDictionary throws on duplicate IDs.
				buildings = value.ToArray();

				BuildingAverageCdas = Buildings.ToDictionary(b => Guid.Parse(b.ID),
					b => b.AverageContinuousDaylightAutonomy);
				BuildingSdas = Buildings.ToDictionary(b => Guid.Parse(b.ID),
					b => b.SpatialDaylightAutonomy);
			}
		}

		/// <summary>
		/// Derived from Buildings, so it is left out of the XML.
		/// </summary>
		[XmlIgnore]
		public IReadOnlyDictionary<Guid, double> BuildingAverageCdas { get; private set; }

		[XmlIgnore] public IReadOnlyDictionary<Guid, double> BuildingSdas { get; private set; }

		internal static void NotifyCurrentResultsUpdated()
		{
			CurrentResultsUpdated?.Invoke(null, new EventArgs());
		}

		public static ResultSet FromUmiContext(UmiContext context)
		{
			var path = context.AuxiliaryFiles.GetFullPath(Constants.ResultsAuxFilename);

			if (!File.Exists(path))
				return new ResultSet();

			using (var r = new StreamReader(path))
			{
				var serializer = new XmlSerializer(typeof(ResultSet));
				// Malformed XML makes Deserialize throw; OnProjectOpened catches and logs that.
				return (ResultSet)serializer.Deserialize(r.BaseStream);
			}
		}

		/// <summary>
		/// Matching is by exact string, so stored IDs must be in the form Guid.ToString produces.
		/// </summary>
		public ResultSet PrunedAgainst(IEnumerable<IUmiBuilding> buildings)
		{
			var keepIds = new HashSet<string>(
				buildings.Select(o => o.Id.ToString())
			);

			return new ResultSet(Buildings.Where(b => keepIds.Contains(b.ID)).ToArray());
		}

		public void SaveToCurrentContext()
		{
			if (UmiContext.Current is null)
				throw new System.InvalidOperationException("No UMI project is loaded, so UMI daylight results cannot be saved.");

			using (var stream = UmiContext.Current.AuxiliaryFiles.CreateNewFileStream("ud-results.xml"))
			{
				new XmlSerializer(typeof(ResultSet)).Serialize(stream, Current);
			}
		}

		/// <summary>
		/// NaN and infinite values are dropped. Each remaining building becomes one object with up
		/// to two series. Example: cDA 0.6 with sDA NaN yields only an SDL/cDA series.
		/// </summary>
		public ICollection<IUmiObject> ToUmiObjects(System.Func<System.Guid, string> tryGetBuildingName)
		{
			var cDas = this.BuildingAverageCdas
				.Select(kvp => (Id: kvp.Key, Value: kvp.Value, Metric: Constants.CdaMetricName))
				.Where(x => !double.IsNaN(x.Value) && !double.IsInfinity(x.Value));

			var sDas = this.BuildingSdas
				.Select(kvp => (Id: kvp.Key, Value: kvp.Value, Metric: Constants.SdaMetricName))
				.Where(x => !double.IsNaN(x.Value) && !double.IsInfinity(x.Value));

			return cDas.Concat(sDas)
				.GroupBy(x => x.Id)
				.Select(g =>
				{
					var umiDataSeries = g.Select(x => new UmiDataSeries
					{
						Name = x.Metric,
						Data = new List<double>{ x.Value }
					});

					return UmiObject.Create(tryGetBuildingName(g.Key), g.Key.ToString(), umiDataSeries);
				})
				.Cast<IUmiObject>()
				.ToList();
		}

		/// <summary>
		/// New results replace entries with the same ID and keep all others. Example: current {A,
		/// B} merged with {B', C} gives {A, B', C}. The assignment to Current raises the update
		/// event.
		/// </summary>
		internal static void UpdateCurrentWithLoadedUdx(SimulationResult udx)
		{
			var ids = Current.Buildings.ToDictionary(b => b.ID);

			foreach (var building in udx.BuildingResults)
			{
				ids[building.ID] = building;
			}

			Current = new ResultSet(ids.Values.ToArray());
		}
	}
}

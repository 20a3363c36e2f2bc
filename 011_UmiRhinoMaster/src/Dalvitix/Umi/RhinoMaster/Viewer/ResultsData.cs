/*
 * Holds one object's results for display and sorting: named series of values keyed by string, plus
 * optional area and occupancy, with every property set only in the constructor.
 */
namespace Umi.RhinoMaster.Viewer
{
	using System;
	using System.Collections.Generic;

	// Immutable result summary. Sufficient for basic displaying and sorting.
	public class ResultsData
	{
		public ResultsData(Guid objectId, IDictionary<string, IList<double>> data, double? area, int? occupancy)
		{
			this.Area = area;
			this.Data = data;
			this.ObjectId = objectId;
			this.Occupancy = occupancy;
		}

		public double? Area { get; }
		public IDictionary<string, IList<double>> Data { get; }
		public Guid ObjectId { get; }
		public int? Occupancy { get; }
	}
}

/*
 * Groups buildings by the registered simulator whose Name equals the building's
 * EnergySimulatorName, giving one SimulatorRunSet for each simulator that has buildings.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Energy
{
	internal class SimulatorResolver
	{
		private readonly IReadOnlyCollection<IUmiBuilding> allBuildings;
		private readonly IReadOnlyCollection<EnergySimulator> knownSimulators;

		public SimulatorResolver(IReadOnlyCollection<IUmiBuilding> allBuildings, EnergySimulatorRegistrar registrar)
		{
			this.allBuildings = allBuildings;
			knownSimulators = registrar.KnownSimulators;
		}

		public IEnumerable<SimulatorRunSet> CreateRunSets(
			System.Func<IUmiBuilding, Brep> getGeometry)
		{
			// The group join keeps buildings with no match; they fall back to
			// NullEnergySimulator.Instance and form their own set. If two simulators share a name,
			// the first listed wins.
			return from b in allBuildings
				join s in knownSimulators on b.EnergySimulatorName equals s.Name into gj
				select new {Building = b, Simulator = gj.FirstOrDefault() ?? NullEnergySimulator.Instance}
				into x
				group x by x.Simulator
				into g
				select new SimulatorRunSet(g.Key, g.Select(x => x.Building).ToArray(), allBuildings, getGeometry);
		}
	}
}

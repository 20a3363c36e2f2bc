/*
 * Holds the buildings assigned to one simulator. Validating them against that simulator's rules
 * splits all buildings into those to simulate and those that become shading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Validation;

namespace Umi.RhinoServices.Energy
{
	internal class SimulatorRunSet
	{
		private readonly IReadOnlyCollection<IUmiBuilding> allBuildings;
		private readonly Func<IUmiBuilding, Brep> getBuildingGeometry;

		public SimulatorRunSet(EnergySimulator simulator, IReadOnlyCollection<IUmiBuilding> requestedBuildings,
			IReadOnlyCollection<IUmiBuilding> allBuildings, Func<IUmiBuilding, Brep> getBuildingGeometry)
		{
			Simulator = simulator;
			RequestedBuildings = requestedBuildings;
			this.allBuildings = allBuildings;
			this.getBuildingGeometry = getBuildingGeometry;
		}

		public IReadOnlyCollection<IUmiBuilding> RequestedBuildings { get; }
		public EnergySimulator Simulator { get; }

		public SimulatorRunSetValidationResult ApplyValidator(IValidator validator)
		{
			// Item1 is the overall pass flag and Item2 the buildings the validator accepted; the
			// accepted list is what gets simulated.
			var validation = validator.Validate(RequestedBuildings, Simulator.ValidationRules.ToArray());
			var isValid = validation.Item1;
			var acceptedBuildings = validation.Item2.ToArray();
			// Every building not accepted becomes shading, including buildings of other simulators
			// and those rejected from this set; null geometry is skipped. Example: 10 buildings
			// with 4 accepted and 1 null geometry give 5 shading breps.
			var shading = allBuildings.Except(acceptedBuildings).Select(getBuildingGeometry).Where(geometry => geometry != null).Select(geometry => geometry).ToArray();

			return new SimulatorRunSetValidationResult(acceptedBuildings, shading, Simulator, isValid);
		}
	}
}

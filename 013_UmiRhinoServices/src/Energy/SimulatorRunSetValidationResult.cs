/*
 * Read-only outcome of validating one run set: the buildings to simulate, shading from every other
 * building, the simulator and the pass flag. The preparer stops on a failed set and drops sets
 * with no accepted buildings.
 */
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Energy
{
	internal class SimulatorRunSetValidationResult
	{
		public SimulatorRunSetValidationResult(IUmiBuilding[] acceptedBuildings, Brep[] shading,
			EnergySimulator simulator, bool success)
		{
			AcceptedBuildings = acceptedBuildings;
			Shading = shading;
			Simulator = simulator;
			Success = success;
		}

		public IUmiBuilding[] AcceptedBuildings { get; }
		public Brep[] Shading { get; }
		public EnergySimulator Simulator { get; }
		public bool Success { get; }
	}
}

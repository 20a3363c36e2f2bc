using Umi.Bia.Extensions;
using Umi.RhinoServices.Buildings;

namespace Umi.Bia
{
    /// <summary>
    /// A farm: a building whose template is a Harvest farm definition ("CEA_&lt;x&gt;_&lt;crop&gt;") naming a crop of
    /// the current foodprint.
    /// </summary>
    public class HarvestBuilding
    {
        private HarvestBuilding(IUmiBuilding building, Vegetable vegetable)
        {
            Building = building;
            Vegetable = vegetable;
        }

        public IUmiBuilding Building { get; }
        public Vegetable Vegetable { get; }

        /// <summary>
        /// Null when the building's template names no known crop.
        /// </summary>
        public static HarvestBuilding TryCreate(IUmiBuilding building)
        {
            var name = building.VegetableName();
            var vegetable = VegetableManager.Instance.KnownVegetables.FirstOrDefault(v => v.Name == name);
            return vegetable == null ? null : new HarvestBuilding(building, vegetable);
        }
    }
}

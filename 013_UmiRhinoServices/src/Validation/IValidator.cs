/*
 * Checks buildings against rules, returning an overall flag together with the valid buildings.
 */
using System.Collections.Generic;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Validation.Rules;

namespace Umi.RhinoServices.Validation
{
    public interface IValidator
    {
        (bool isValid, IEnumerable<IUmiBuilding> validBuildings) Validate(
            IEnumerable<IUmiBuilding> buildings,
            params IBuildingValidationRule[] rules);
    }
}

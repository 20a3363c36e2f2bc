/*
 * Rejects buildings whose geometry is lower than their requested floor-to-floor distance, which
 * leaves them with zero floors; once Validator has selected them, it opens the building settings
 * command.
 */
using Rhino;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices.Validation.Rules
{
    /// <summary>Validates a building has a positive number of floors.</summary>
    public class NonPositiveFloorCountValidationRule : StatelessBuildingValidationRule
    {
        public override string ConsoleMessage => "Some buildings are too short.";

        public override string InteractiveAlertMessage => "Some buildings are shorter than their floor-to-floor height and so have zero floors. Click 'OK' to ignore these buildings, or 'Cancel' to abort and select them.";

        public override string InteractiveAlertTitle => "Short buildings";

        /// <summary>
        /// A height equal to the distance passes: with 3.0 requested, a height of 3.0 is accepted
        /// and 2.9 is rejected.
        /// </summary>
        public override bool Accept(IUmiBuilding building) => building.Geometry.Height() >= building.FloorToFloorDistanceRequested;

        public override void OnFailure() => RhinoApp.RunScript("-UmiOpenBuildingSettings", false);
    }
}

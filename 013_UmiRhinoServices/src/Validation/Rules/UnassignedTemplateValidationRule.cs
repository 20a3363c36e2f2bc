/*
 * Rejects buildings with a null template; when Validator stops on them, it selects them and then
 * runs the building settings command without echoing it, so a template can be assigned.
 */
using Rhino;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Validation.Rules
{
    /// <summary>Validates all buildings have a non-null assigned building template.</summary>
    public class UnassignedTemplateValidationRule : StatelessBuildingValidationRule
    {
        public override string ConsoleMessage => "Some buldings have unassigned templates.";

        public override string InteractiveAlertMessage => "Some buildings have no template assigned. Click 'OK' to ignore these buildings, or 'Cancel' to abort and select them.";

        public override string InteractiveAlertTitle => "Unassigned templates";

        /// <summary>
        /// Only null fails; any assigned template passes, whatever it contains.
        /// </summary>
        public override bool Accept(IUmiBuilding building) => building.Template != null;

        public override void OnFailure() => RhinoApp.RunScript("-UmiOpenBuildingSettings", false);
    }
}

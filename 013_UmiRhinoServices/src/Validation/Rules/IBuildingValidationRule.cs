/*
 * A rule that accepts or rejects one building, with console and alert texts and a failure
 * callback.
 */
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Validation.Rules
{
    public interface IBuildingValidationRule
    {
        string ConsoleMessage { get; }

        string InteractiveAlertMessage { get; }

        string InteractiveAlertTitle { get; }

        bool Accept(IUmiBuilding building);

        void OnFailure();
    }
}

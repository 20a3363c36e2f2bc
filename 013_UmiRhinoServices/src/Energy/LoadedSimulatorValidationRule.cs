/*
 * Validation rule that accepts a building only when its energy simulator name is among the names
 * given at construction. When validation fails, it opens the building settings through a Rhino
 * script command.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Validation.Rules;

namespace Umi.RhinoServices.Energy
{
    internal class LoadedSimulatorValidationRule : IBuildingValidationRule
    {
        private readonly IReadOnlyCollection<string> knownSimulatorNames;

        public LoadedSimulatorValidationRule(IReadOnlyCollection<string> knownSimulatorNames)
        {
            this.knownSimulatorNames = knownSimulatorNames;
        }

        public string ConsoleMessage => "Some buildings have energy simulators specified that could not be found.";

        public string InteractiveAlertMessage =>
            "Some buildings have energy simulators specified that could not be found. Click 'OK' to ignore these buildings, or 'Cancel' to abort and select them.";

        public string InteractiveAlertTitle => "Missing energy simulators";

        /// <summary>
        /// Matching uses the collection's own Contains, so a building naming a simulator absent
        /// from the list fails the rule.
        /// </summary>
        public bool Accept(IUmiBuilding building) => knownSimulatorNames.Contains(building.EnergySimulatorName);

        public void OnFailure()
        {
            // The second argument, false, tells RunScript not to echo the command.
            RhinoApp.RunScript("-UmiOpenBuildingSettings", false);
        }
    }
}

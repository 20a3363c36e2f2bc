using System.Collections.Generic;
using System.Linq;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Validation.Rules;

namespace Umi.RhinoServices.Validation
{
    /// <summary>Validates buildings and aborts the currently running command, with feedback, upon failure.</summary>
    public abstract class Validator : IValidator
    {
        private readonly IRhinoFacade rhino;

        /// <summary>Creates a validator that outputs feedback to the editor directly.</summary>
        public static Validator CreateConsole(IRhinoFacade rhino = null)
        {
            return new ConsoleValidator(rhino);
        }

        /// <summary>Creates a validator that outputs interactive feedback to the user through message boxes.</summary>
        public static Validator CreateInteractive(IRhinoFacade rhino = null)
        {
            return new InteractiveValidator(rhino);
        }

        protected Validator(IRhinoFacade rhino)
        {
            this.rhino = rhino;
        }

        /// <summary>Validates a set of buildings, aborting the currently active command, with feedback, upon failure.</summary>
        /// <param name="buildings">The buildings to validate.</param>
        /// <param name="rules">The rules that the buildings are validated against.</param>
        /// <returns>False if validation fails (the current command should not execute); True if successful.</returns>
        public (bool isValid, IEnumerable<IUmiBuilding> validBuildings) Validate(IEnumerable<IUmiBuilding> buildings, params IBuildingValidationRule[] rules)
        {
            // Rules run in order and each one sees only the buildings that passed the rules before
            // it, so a building ignored by one rule is not checked by later ones.
            foreach (var rule in rules)
            {
                var (success, newBuildings) = Validate(buildings, rule);
                // The first rule the user refuses to ignore stops validation and gives back an
                // empty set.
                if (!success) return (false, Enumerable.Empty<IUmiBuilding>());

                // The input is enumerated once per rule, so a lazy sequence is only evaluated by
                // the first rule.
                buildings = newBuildings;
            }

            return (true, buildings);
        }

        private (bool successful, IEnumerable<IUmiBuilding> downselectedBuildings) Validate(IEnumerable<IUmiBuilding> buildings, IBuildingValidationRule rule)
        {
            // Create a list of buildings failing the validation (if any).
            var successful = new List<IUmiBuilding>();
            var unsuccessful = new List<IUmiBuilding>();
            foreach (var building in buildings)
            {
                var list = rule.Accept(building) ? successful : unsuccessful;
                list.Add(building);
            }

            // The user is asked only when at least one building fails, so an empty input always
            // succeeds without a prompt.
            if (!unsuccessful.Any()) return (true, successful);
            // When the user continues, the failing buildings are dropped and only the passing ones
            // go on.
            if (ShouldContinue(rule)) return (true, successful); // Continue if the building ignore has been selected.

            // Select failing buildings.
            rhino.SetSelection(unsuccessful);

            // Update viewport selection.
            rhino.RedrawActiveView();

            // OnFailure runs after the failing buildings are selected and the view is redrawn, so
            // a command it launches already has them selected.
            rule.OnFailure();

            return (false, Enumerable.Empty<IUmiBuilding>());
        }

        /// <summary>Gets whether the running command should be executed upon failure.</summary>
        internal abstract bool ShouldContinue(IBuildingValidationRule rule);
    }
}

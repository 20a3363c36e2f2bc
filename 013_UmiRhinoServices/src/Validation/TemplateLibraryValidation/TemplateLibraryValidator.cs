using System.Collections.Generic;
using System.Linq;
using Basilisk.Core;

namespace Umi.RhinoServices.Validation.TemplateLibraryValidation
{
    /// <summary>Descends a component graph applying a validation ruleset.</summary>
    public class TemplateLibraryValidator : ITemplateLibraryValidator
    {
        private readonly ITemplateLibraryValidationRuleset rules;

        /// <summary>Creates a validator with the given validation ruleset.</summary>
        /// <param name="rules">The rules.</param>
        public TemplateLibraryValidator(ITemplateLibraryValidationRuleset rules)
        {
            this.rules = rules;
        }

        /// <summary>
        ///  Validates a set of building templates.
        /// </summary>
        /// <param name="templates">The templates.</param>
        /// <returns>Validation failures.</returns>
        public IEnumerable<ValidationFailure> Validate(IEnumerable<BuildingTemplate> templates)
        {
            // Duplicate templates and shared components are each validated once, because both
            // Distinct calls use the components' own equality.
            return templates
                .Distinct()
                .SelectMany(new ComponentGraphBuilder().GetSubtree)
                .OfType<LibraryComponent>()
                .Distinct()
                .SelectMany(c => { return (IEnumerable<ValidationFailure>)rules.Validate((dynamic)c); });
        }
    }
}

/*
 * Provides a ruleset whose overloads all yield an empty sequence, so running
 * TemplateLibraryValidator with it reports no failures. Because every overload is virtual, a
 * subclass can override only the component types it cares about and inherit empty results for the
 * rest, which still gives the dynamic dispatch in TemplateLibraryValidator a match for every
 * runtime type.
 */
using System.Collections.Generic;
using Basilisk.Core;

namespace Umi.RhinoServices.Validation.TemplateLibraryValidation
{
    /// <summary>A validation rule set that provides no base validation rules.</summary>
    public class NullTemplateLibraryValidationRuleset : ITemplateLibraryValidationRuleset
    {
        public virtual IEnumerable<ValidationFailure> Validate(BuildingTemplate template)
        {
            yield break;
        }

        /// <summary>
        /// Catch-all reached for any component type without a more specific overload.
        /// </summary>
        public virtual IEnumerable<ValidationFailure> Validate(LibraryComponent component)
        {
            yield break;
        }

        public virtual IEnumerable<ValidationFailure> Validate(StructureInformation structure)
        {
            yield break;
        }

        public virtual IEnumerable<ValidationFailure> Validate(WeekSchedule week)
        {
            yield break;
        }

        public virtual IEnumerable<ValidationFailure> Validate(WindowSettings settings)
        {
            yield break;
        }

        public virtual IEnumerable<ValidationFailure> Validate(ZoneConditioning conditioning)
        {
            yield break;
        }

        public virtual IEnumerable<ValidationFailure> Validate(ZoneDefinition zone)
        {
            yield break;
        }

        public virtual IEnumerable<ValidationFailure> Validate(ZoneLoads loads)
        {
            yield break;
        }

        public virtual IEnumerable<ValidationFailure> Validate(ZoneVentilation ventilation)
        {
            yield break;
        }
    }
}

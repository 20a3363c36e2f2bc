/*
 * Overloads Validate for each template-library component type, each returning validation failures.
 * The overload is chosen by the argument's compile-time type. A value held as a LibraryComponent
 * therefore goes to that overload, whatever its runtime type.
 */
using System.Collections.Generic;
using Basilisk.Core;

namespace Umi.RhinoServices.Validation.TemplateLibraryValidation
{
    public interface ITemplateLibraryValidationRuleset
    {
        IEnumerable<ValidationFailure> Validate(BuildingTemplate template);

        IEnumerable<ValidationFailure> Validate(LibraryComponent component);

        IEnumerable<ValidationFailure> Validate(StructureInformation structure);

        IEnumerable<ValidationFailure> Validate(WeekSchedule week);

        IEnumerable<ValidationFailure> Validate(WindowSettings settings);

        IEnumerable<ValidationFailure> Validate(ZoneConditioning conditioning);

        IEnumerable<ValidationFailure> Validate(ZoneDefinition zone);

        IEnumerable<ValidationFailure> Validate(ZoneLoads loads);

        IEnumerable<ValidationFailure> Validate(ZoneVentilation ventilation);
    }
}

/*
 * Validates a collection of building templates and returns the validation failures.
 */
using System.Collections.Generic;
using Basilisk.Core;

namespace Umi.RhinoServices.Validation.TemplateLibraryValidation
{
    public interface ITemplateLibraryValidator
    {
        IEnumerable<ValidationFailure> Validate(IEnumerable<BuildingTemplate> templates);
    }
}

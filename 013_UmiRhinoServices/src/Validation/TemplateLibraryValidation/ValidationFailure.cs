using System;
using Basilisk.Core;

namespace Umi.RhinoServices.Validation.TemplateLibraryValidation
{
    /// <summary>Describes a rule validation failure.</summary>
    public class ValidationFailure
    {
        public ValidationFailure(LibraryComponent component, string message)
        {
            // Both arguments are required, so every failure always names a component and carries a
            // message.
            this.Component = component ?? throw new ArgumentNullException(nameof(component));
            this.Message = message ?? throw new ArgumentNullException(nameof(message));
        }

        /// <summary>The component to which the rule is applied.</summary>
        public LibraryComponent Component { get; }

        /// <summary>The validation failure message.</summary>
        public string Message { get; }
    }
}

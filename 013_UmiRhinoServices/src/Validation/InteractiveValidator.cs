/*
 * Supplies the message-box prompt that the base Validator asks for when a rule rejects some
 * buildings: OK drops those buildings and lets validation go on, while Cancel makes Validator
 * select them and run the rule's failure action.
 */
using System.Windows;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Validation.Rules;

namespace Umi.RhinoServices.Validation
{
    /// <summary>Performs validation feedback by displaying a Windows message box.</summary>
    internal class InteractiveValidator : Validator
    {
        public InteractiveValidator(IRhinoFacade rhino = null) : base(rhino ?? new RhinoFacade())
        {
        }

        internal override bool ShouldContinue(IBuildingValidationRule rule)
        {
            // Prompt user with alert.
            var response = MessageBox.Show(rule.InteractiveAlertMessage, rule.InteractiveAlertTitle,
                MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);

            // Cancel, and closing the box (which WPF reports as Cancel when the box has a Cancel
            // button), both give false.
            return response == MessageBoxResult.OK;
        }
    }
}

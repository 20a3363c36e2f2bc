using Rhino;
using Rhino.Input.Custom;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Validation.Rules;

namespace Umi.RhinoServices.Validation
{
    /// <summary>Performs validation feedback by printing to the Rhino history.</summary>
    internal class ConsoleValidator : Validator
    {
        /// <summary>
        /// A null facade is replaced with a new RhinoFacade, so callers may leave it out.
        /// </summary>
        public ConsoleValidator(IRhinoFacade rhino = null) : base(rhino ?? new RhinoFacade())
        {
        }

        internal override bool ShouldContinue(IBuildingValidationRule rule)
        {
            // Print failure message.
            RhinoApp.WriteLine(rule.ConsoleMessage);

            // Ask if the user wants to ignore the buildings and continue.
            var getContinue = new GetOption();
            getContinue.SetCommandPrompt("Choose action");
            getContinue.AddOption("IgnoreAndContinue");
            getContinue.AddOption("AbortAndSelect");

            // Only an explicit choice of IgnoreAndContinue continues. Cancelling, pressing Enter
            // or picking AbortAndSelect all return false.
            return getContinue.Get() == Rhino.Input.GetResult.Option &&
                   getContinue.Option().EnglishName == "IgnoreAndContinue";
        }
    }
}

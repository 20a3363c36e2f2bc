/*
 * WPF rule that accepts only text that parses as an int above zero; non-string input, non-integer
 * text and zero or negatives each fail with their own message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Umi.RhinoServices.Energy.SimulationControlInterface
{
	internal class PositiveIntegerValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			var str = value as string;
			if (str == null) return new ValidationResult(false, "Unknown validation error");
			if (!int.TryParse(str, out var v)) return new ValidationResult(false, "Value must be an integer");
			if (v <= 0) return new ValidationResult(false, "Value must be positive");
			return ValidationResult.ValidResult;
		}
	}
}

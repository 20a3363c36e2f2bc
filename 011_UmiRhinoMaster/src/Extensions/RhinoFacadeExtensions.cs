/*
 * Runs pre-flight checks against the Rhino facade before a command continues. Each check that
 * fails writes a warning to the command line and then asks the user OK/Cancel. The check returns
 * Success when its condition holds, or when the user confirms, and Cancel otherwise, so callers
 * can stop on a Cancel result.
 */
using System.Windows;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoMaster.Extensions
{
    public static class RhinoFacadeExtensions
    {
        public static Result VerifyActiveDocModelUnitSystem(this IRhinoFacade rhino)
        {
            if (rhino.ActiveDocModelUnitSystem != UnitSystem.Meters)
            {
                rhino.WriteLine("UMI warning: The model unit system is not set to 'Meters'. UMI may behave unpredictably.");
                // Any answer other than OK, including dismissing the dialog, cancels.
                if (rhino.ShowMessageBox(
                    "The model unit system is not set to 'Meters'. UMI may behave unpredictably. Continue?",
                    "Verify unit system",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning) != MessageBoxResult.OK)
                {
                    return Result.Cancel;
                }
            }
            return Result.Success;
        }

        public static Result VerifyCurrentDecimalSeparator(this IRhinoFacade rhino)
        {
            // This is an exact string comparison, so a separator such as "," triggers the warning.
            if (rhino.CurrentDecimalSeparator != ".")
            {
                string msg = $"The current decimal separator is '{rhino.CurrentDecimalSeparator}', but UMI is designed to work with a " +
                    $"decimal separator of '.' only. UMI will probably experience errors, especially when running operational " +
                    $"energy or daylighting simulations.";
                rhino.WriteLine("UMI warning: " + msg);
                if (rhino.ShowMessageBox(
                    msg,
                    "Unexpected decimal separator",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning) != MessageBoxResult.OK)
                {
                    return Result.Cancel;
                }
            }
            return Result.Success;
        }
    }
}

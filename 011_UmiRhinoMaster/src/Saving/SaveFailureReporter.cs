/*
 * Reports a failed bundle export in three ways: a command-line message, a warning message box when
 * interactive, and the exception text written to umi-error-report.txt on the user's desktop.
 * StreamWriter replaces any earlier report file.
 */
using System;
using System.IO;
using Rhino;

namespace Umi.RhinoMaster.Saving;

public class SaveFailureReporter : ISaveFailureReporter
{
    public void ReportSaveFailure(Exception error, bool interactive)
    {
        try
        {
            RhinoApp.WriteLine($"UMI bundle export failed. Please contact support and provide the umi-error-report.txt file that has been placed on the desktop.");

            if (interactive)
            {
                System.Windows.MessageBox.Show(
                    "UMI bundle export failed! Please contact UMI support and provide the umi-error-report.txt file that has been placed on the desktop.",
                    "UMI export failure",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
            }

            // If the report file cannot be created or written, the catch below tells the user that
            // no report exists. By then the messages above, which point to that file, have already
            // been shown.
            using var fs = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "umi-error-report.txt"));
            fs.WriteLine("UMI export error report generated at {0}", DateTime.Now);
            fs.WriteLine(error.ToString());
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine($"UMI bundle export failed, and a report could not be generated ({e.Message}). Error report generation requires that Rhino can write to the desktop.");
            if (interactive)
            {
                System.Windows.MessageBox.Show(
                    "UMI bundle export failed, and a report could not be generated. Error report generation requires that Rhino can write to the desktop.",
                    "UMI export failure",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
            }
        }
    }
}

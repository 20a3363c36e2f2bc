/*
 * Rhino command that runs the external template library editor through the dotnet host, blocks
 * until it exits, and then reloads the edited library into the current UMI project. With no
 * current project it opens the editor with no library argument and reloads nothing. Errors go
 * through a notifier chosen by run mode: a message box plus command-line text when interactive,
 * command-line text only when scripted.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using Basilisk.Core;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Templates;
using Input = System.Windows.Input;

namespace Umi.RhinoMaster.RhinoCommands;

[Guid("4c24442e-bbd5-4f50-b5c3-413ee051a2e3")]
public class UmiEditTemplateLibrary : Command
{
    private const string EditorPath = @"C:\Umi\Basilisk.LibraryEditor.dll";

    public override string EnglishName => "UmiEditTemplateLibrary";

    private static Result LaunchEditorAndWaitForExit(string libraryPath, Action<string> notifyError)
    {
        string command = EditorPath;
        // The path is wrapped in double quotes so that a path containing spaces reaches the editor
        // as one argument.
        if (libraryPath != null) command = command + " \"" + libraryPath + "\"";

        // The previous override cursor is kept so that the finally block restores it whether the
        // launch succeeds or throws.
        var oldCursor = Input.Mouse.OverrideCursor;

        try
        {
            Input.Mouse.OverrideCursor = Input.Cursors.AppStarting;

            var psi = new ProcessStartInfo("dotnet", command);
            psi.UseShellExecute = false;

            // We need to disable the modal dialog that would otherwise appear when opening the Basilisk library in Excel.
            HostUtils.DisplayOleAlerts(false);

            using (var editorProcess = Process.Start(psi))
            {
                // Process.Start may return null, in which case there is nothing to wait for and
                // the launch still counts as a success.
                editorProcess?.WaitForExit();
            }

            return Result.Success;
        }
        catch (Exception e)
        {
            notifyError("The template editor could not be started (" + e.Message + ")");
            return Result.Failure;
        }
        finally
        {
            Input.Mouse.OverrideCursor = oldCursor;
        }
    }

    private static void NotifyErrorInteractive(string msg)
    {
        MessageBox.Show(msg, "Error editing the template library", MessageBoxButton.OK, MessageBoxImage.Error);

        RhinoApp.WriteLine(msg);
    }

    private static void NotifyErrorScripted(string msg)
    {
        RhinoApp.WriteLine("UMI error: " + msg);
    }

    private static Result ReloadTemplateLibrary(UmiContext context, string path, Action<string> notifyError)
    {
        try
        {
            var loader = new TemplateLibraryLoader();
            // Any exception from loading or setting the library becomes a Failure reported through
            // notifyError rather than propagating. On success the context holds the freshly loaded
            // library under the same path.
            Library newLibrary = loader.Load(path);
            context.SetTemplateLibrary(path, newLibrary);
            return Result.Success;
        }
        catch (Exception e)
        {
            notifyError("There was an error reloading the updated template library (" + e.Message + ")");
            return Result.Failure;
        }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var notifyError = mode == RunMode.Interactive ? NotifyErrorInteractive : (Action<string>)NotifyErrorScripted;

        var context = UmiContext.Current;

        if (context != null)
        {
            string libraryPath = context.TemplateLibraryPath;

            if (libraryPath == null)
            {
                notifyError("The current UMI project has no template library. Please import one before attempting to edit it.");
                return Result.Failure;
            }

            var editResult = LaunchEditorAndWaitForExit(libraryPath, notifyError);
            // Reloading follows only a successful launch; a failed launch returns its Failure
            // without touching the context.
            if (editResult != Result.Success) return editResult;
            return ReloadTemplateLibrary(context, libraryPath, notifyError);
        }
        else
        {
            return LaunchEditorAndWaitForExit(null, notifyError);
        }
    }
}

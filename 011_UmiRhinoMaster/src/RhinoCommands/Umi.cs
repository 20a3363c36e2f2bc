/*
 * Rhino command that opens the UMI splash screen as a modal dialog. It first checks that Rhino
 * runs as a 64-bit process and that the command was started interactively. The splash screen's
 * view model is built from the recent-projects list in the shared service container.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Rhino;
using Rhino.Commands;
using Umi.RhinoMaster.Services;
using Umi.RhinoMaster.ViewModels;

namespace Umi.RhinoMaster.RhinoCommands;

[Guid("f3f37ccf-cd7c-440d-9db1-6b8ae7f6b149")]
[CommandStyle(Rhino.Commands.Style.ScriptRunner)]
public class Umi : Command
{
    public override string EnglishName => "Umi";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        if (!Environment.Is64BitProcess)
        {
            MessageBox.Show("UMI requires 64-bit Rhino (this Rhino process is 32-bit). Please ensure you are running the correct version of Rhino.", "Invalid architecture", MessageBoxButton.OK, MessageBoxImage.Error);
            return Result.Failure;
        }

        // Scripted runs fail here because the splash screen needs a user to answer it.
        if (mode != RunMode.Interactive) return Result.Failure;

        var splashScreen = new SplashScreen();
        splashScreen.DataContext = new SplashScreenViewModel(ServiceContainer.SafeInstance.RecentProjects);
        // Making Rhino's main window the owner keeps the dialog tied to Rhino while ShowDialog
        // blocks.
        new WindowInteropHelper(splashScreen).Owner = RhinoApp.MainWindowHandle();
        splashScreen.ShowDialog();
        return Result.Success;
    }
}

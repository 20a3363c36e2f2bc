/*
 * Rhino command that exports a copy of the current UMI project to another bundle path. It runs the
 * same ManualSaver flow as the save-as command but passes updateLastBundlePath as false. As a
 * result, LastBundlePath, which the save listener writes to on Rhino saves, keeps its old value.
 * The path comes from a save-file dialog when interactive, otherwise from a command-line prompt.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Umi.RhinoMaster.RecentProjects;
using Umi.RhinoMaster.Saving;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Summarization;

namespace Umi.RhinoMaster.RhinoCommands;

[Guid("b0708f4f-d709-48ca-a582-71d04d22e9aa")]
[CommandStyle(Style.ScriptRunner)]
public class UmiBundleSaveCopy : UmiCommand
{
    public override string EnglishName => "UmiBundleSaveCopy";

    /// <summary>
    /// Dependencies are passed in so the flow can run with substitute services. The final false
    /// argument is the only thing that separates a copy from a save-as.
    /// </summary>
    internal static Result Run(IRhinoFacade rhino, ISaveHookBypasser saveHookBypasser, ISaver saver, IRecentProjectsService recentProjectsService, LastBundlePathService lastBundlePathService, UmiContext context, IEnumerable<ISummaryProvider> summaryProviders, RunMode mode, Func<Tuple<string, Result>> getPath)
    {
        var manualSaver = new ManualSaver();
        return manualSaver.Execute(rhino, saveHookBypasser, saver, recentProjectsService, lastBundlePathService, context, summaryProviders, mode, getPath, false);
    }

    public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
    {
        return Run(new RhinoFacade(),
            ServiceContainer.SafeInstance.SaveHookBypasser,
            ServiceContainer.SafeInstance.Saver,
            ServiceContainer.SafeInstance.RecentProjects,
            ServiceContainer.SafeInstance.LastBundlePathService,
            context,
            SummaryProviderRegistrar.Instance.KnownProviders,
            mode,
            mode == RunMode.Interactive ? GetPathInteractive : (Func<Tuple<string, Result>>)GetPathScripted);
    }

    private static Tuple<string, Result> GetPathInteractive()
    {
        var fileDialog = new SaveFileDialog();
        fileDialog.Title = "Select new location for bundle";
        fileDialog.Filter = "UMI bundle (*.umi)|*.umi";

        // ShowDialog returns a nullable bool, and anything but true, including null, is treated as
        // a cancel with no path.
        if (fileDialog.ShowDialog() != true) return Tuple.Create<string, Result>(null, Result.Cancel);
        return Tuple.Create(fileDialog.FileName, Result.Success);
    }

    private static Tuple<string, Result> GetPathScripted()
    {
        string path = ServiceContainer.SafeInstance.LastBundlePathService.LastBundlePath;
        // Any result other than Success, such as a cancelled prompt, clears the path and is passed
        // back so the save stops.
        var getStringResult = RhinoGet.GetString("Enter new path for bundle", false, ref path);
        if (getStringResult != Result.Success) path = null;
        return Tuple.Create(path, getStringResult);
    }
}

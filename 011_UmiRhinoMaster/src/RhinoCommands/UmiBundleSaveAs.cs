/*
 * Rhino command that exports the current UMI project to a bundle path the user picks, then records
 * that path as the last bundle path. Both modes hand off to ManualSaver with updateLastBundlePath
 * set to true. Only the source of the path differs: a save-file dialog when interactive, otherwise
 * a command-line prompt that starts from the last bundle path.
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

[Guid("e888c062-e894-4879-80df-ec7942911928")]
[CommandStyle(Style.ScriptRunner)]
public class UmiBundleSaveAs : UmiCommand
{
    public override string EnglishName => "UmiBundleSaveAs";

    /// <summary>
    /// Every dependency is a parameter, so the save flow can run with substitute services. getPath
    /// returns the chosen path paired with a Result, and any Result other than Success ends the
    /// save and is returned unchanged.
    /// </summary>
    internal static Result Run(IRhinoFacade rhino, ISaveHookBypasser saveHookBypasser, ISaver saver, IRecentProjectsService recentProjectsService, LastBundlePathService lastBundlePathService, UmiContext context, IEnumerable<ISummaryProvider> summaryProviders, RunMode mode, Func<Tuple<string, Result>> getPath)
    {
        var manualSaver = new ManualSaver();
        return manualSaver.Execute(rhino, saveHookBypasser, saver, recentProjectsService, lastBundlePathService, context, summaryProviders, mode, getPath, true);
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

    /// <summary>
    /// A closed or cancelled dialog yields a null path with Result.Cancel, which stops the save
    /// before anything is written.
    /// </summary>
    private static Tuple<string, Result> GetPathInteractive()
    {
        var fileDialog = new SaveFileDialog();
        fileDialog.Title = "Select new location for bundle";
        fileDialog.Filter = "UMI bundle (*.umi)|*.umi";

        if (fileDialog.ShowDialog() != true) return Tuple.Create<string, Result>(null, Result.Cancel);
        return Tuple.Create(fileDialog.FileName, Result.Success);
    }

    private static Tuple<string, Result> GetPathScripted()
    {
        string path = ServiceContainer.SafeInstance.LastBundlePathService.LastBundlePath;
        // path starts as the last bundle path, so that path is offered as the default answer. On
        // any result other than Success the path is cleared.
        var getStringResult = RhinoGet.GetString("Enter new path for bundle", false, ref path);
        if (getStringResult != Result.Success) path = null;
        return Tuple.Create(path, getStringResult);
    }
}

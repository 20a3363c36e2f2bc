using System;
using System.IO;
using Umi.RhinoMaster.Saving;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoMaster.TitleRewriting;

/// <summary>
/// Keeps Rhino's window title showing the bundle file instead of the working-copy document: Rhino
/// resets the title when it opens or saves the document, so the rewrite is redone on the next idle.
/// </summary>
public class TitleRewriteManager
{
    private readonly IContextService contextService;
    private readonly LastBundlePathService lastBundlePathService;
    private readonly ITitleMonitor titleMonitor;
    private readonly ITitleRewriter titleRewriter;
    private bool rewritePending;

    public TitleRewriteManager(IContextService contextService, LastBundlePathService lastBundlePathService, ITitleMonitor titleMonitor, ITitleRewriter titleRewriter, IRhinoFacade rhino, ISaveHookBypasser saveHookBypasser)
    {
        this.contextService = contextService;
        this.lastBundlePathService = lastBundlePathService;
        this.titleMonitor = titleMonitor;
        this.titleRewriter = titleRewriter;
        titleMonitor.TitleChanged += (s, e) => rewritePending = true;
    }

    public void OnProjectOpened(object sender, UmiContext context)
    {
        titleMonitor.Attach();
        rewritePending = true;
    }

    public void OnProjectClosed(object sender, EventArgs e)
    {
        titleMonitor.Detach();
        rewritePending = false;
    }

    public void OnEndSaveDocument(bool exportSelected)
    {
        // Exporting the selection leaves the document, and so the title, as it was.
        if (!exportSelected) rewritePending = true;
    }

    public void OnIdle(object sender, EventArgs e)
    {
        var bundlePath = lastBundlePathService.LastBundlePath;
        if (!rewritePending || contextService.Context == null || bundlePath == null) return;
        rewritePending = false;
        titleRewriter.RewriteTitle(Path.GetFileName(bundlePath));
    }
}

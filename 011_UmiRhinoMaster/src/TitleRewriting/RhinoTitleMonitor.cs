using System;
using Rhino;

namespace Umi.RhinoMaster.TitleRewriting;

/// <summary>
/// Reads the title of Rhino's main window on every idle and reports each new one.
/// </summary>
public class RhinoTitleMonitor : ITitleMonitor
{
    private string lastTitle;

    public event EventHandler? TitleChanged;

    public void Attach() => RhinoApp.Idle += OnIdle;

    public void Detach() => RhinoApp.Idle -= OnIdle;

    private void OnIdle(object sender, EventArgs e)
    {
        var title = RhinoTitleRewriter.GetTitle();
        if (title == lastTitle) return;
        lastTitle = title;
        TitleChanged?.Invoke(title, EventArgs.Empty);
    }
}

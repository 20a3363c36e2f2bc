using System.Runtime.InteropServices;
using System.Text;
using Rhino;

namespace Umi.RhinoMaster.TitleRewriting;

/// <summary>
/// Puts the given file name in place of the document name that starts Rhino's main window title
/// ("name - Rhino ...").
/// </summary>
public class RhinoTitleRewriter : ITitleRewriter
{
    public void RewriteTitle(string newFilename)
    {
        var title = GetTitle();
        var rest = title.IndexOf(" - ");
        SetWindowText(RhinoApp.MainWindowHandle(), rest < 0 ? newFilename : newFilename + title.Substring(rest));
    }

    internal static string GetTitle()
    {
        var text = new StringBuilder(1024);
        GetWindowText(RhinoApp.MainWindowHandle(), text, text.Capacity);
        return text.ToString();
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern bool SetWindowText(IntPtr hWnd, string text);
}

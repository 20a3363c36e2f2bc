// Stand-in for RhinoCommon (the Rhino host): panels and file dialogs; without a screen, dialogs are cancelled.
using System.Drawing;
using Rhino.PlugIns;

namespace Rhino.UI
{
    public enum PanelType { System = 1 }

    public static class Panels
    {
        /// <summary>
        /// Registers nothing in this stub, unlike Rhino, which adds the panel to its panel list.
        /// </summary>
        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, Icon icon, PanelType panelType2) { }
        public static void OpenPanel(Type panelType) { }
    }

    public class OpenFileDialog
    {
        public string Title { get; set; }
        public string Filter { get; set; }
        public string FileName { get; set; }
        public bool ShowOpenDialog() => false;
    }

    public class SaveFileDialog
    {
        public string Title { get; set; }
        public string Filter { get; set; }
        public string FileName { get; set; }
        public bool ShowSaveDialog() => false;
    }
}

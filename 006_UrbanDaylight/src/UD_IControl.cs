using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace UrbanDaylight
{
    /// <summary>
    /// A node of the canvas control tree: children are placed relative to gLocation, and the root
    /// gives the component and attributes the tree belongs to.
    /// </summary>
    public interface UD_IControl
    {
        List<UD_Control> gChildren { get; }
        PointF gLocation { get; }
        GH_ComponentAttributes RootAttributes { get; }
        IGH_Component RootComponent { get; }
    }

    public delegate void UD_Button_Handler(object sender);

    /// <summary>
    /// A text field control; its handler reads the text typed.
    /// </summary>
    public class UD_Text
    {
        public string Text = "";
    }
}

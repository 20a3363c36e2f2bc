/*
 * Holds everything one module panel needs: its UI content, tab icon and tooltip, a per-building
 * falsecolor function, and a selection callback, all fixed at construction. Contents and
 * falsecolor must not be null; the callback may be.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.ModulePanels
{
    /// <summary>
    /// Contains options and behaviors for custom module panels.
    /// </summary>
    public class ModulePanelDefinition
    {
        /// <summary>
        /// A no-op default, so SelectionChanged never needs a null check.
        /// </summary>
        private readonly Action<bool> onSelectionChanged = _ => { };
        public ModulePanelDefinition(
            ImageSource tabHeaderIconSource,
            string tabHeaderToolTip,
            UserControl contents,
            Func<IUmiBuilding, System.Drawing.Color?> falsecolor,
            Action<bool> onSelectionChanged)
        {
            Contents = contents ?? throw new ArgumentNullException(nameof(contents));
            Falsecolor = falsecolor ?? throw new ArgumentNullException(nameof(falsecolor));
            TabHeaderIconSource = tabHeaderIconSource;
            TabHeaderToolTip = tabHeaderToolTip;
            // Field initializers run before the constructor body, so a null callback leaves the
            // no-op in place.
            this.onSelectionChanged = onSelectionChanged ?? this.onSelectionChanged;
        }

        public UserControl Contents { get; }
        public Func<IUmiBuilding, System.Drawing.Color?> Falsecolor { get; }
        public ImageSource TabHeaderIconSource { get; }
        public string TabHeaderToolTip { get; }

        public void SelectionChanged(bool isSelected) => onSelectionChanged(isSelected);
    }
}

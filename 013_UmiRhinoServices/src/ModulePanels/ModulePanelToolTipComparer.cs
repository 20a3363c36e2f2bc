/*
 * Orders panels by the position of their tooltip in a fixed list of module names. Tooltips not in
 * the list, and null panels, sort after every listed one and tie with each other.
 */
namespace Umi.RhinoServices.ModulePanels
{
    internal class ModulePanelToolTipComparer : IComparer<ModulePanelDefinition>
    {
        private static readonly List<string> PreferredOrder = new()
        {
            "Site", "Daylighting", "Energy", "District Energy", "Lifecycle", "Harvest", "Mobility"
        };

        public int Compare(ModulePanelDefinition? x, ModulePanelDefinition? y)
        {
            var orderX = PreferredOrder.IndexOf(x?.TabHeaderToolTip ?? "");
            // For example, "Energy" maps to 2 and "Mobility" to 6, while an unlisted or
            // differently cased tooltip maps to int.MaxValue.
            orderX = orderX == -1 ? int.MaxValue : orderX;
            
            var orderY = PreferredOrder.IndexOf(y?.TabHeaderToolTip ?? "");
            orderY = orderY == -1 ? int.MaxValue : orderY;
            
            return orderX.CompareTo(orderY);
        }
    }
}

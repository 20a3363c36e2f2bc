/*
 * Keeps one shared list of module panel definitions. Register appends a panel and re-sorts the
 * list by the preferred tooltip order; Unregister removes a panel, which keeps the existing order.
 * KnownPanels hands out read-only views of the list.
 */
using System.Collections.ObjectModel;

namespace Umi.RhinoServices.ModulePanels
{
    public class ModulePanelRegistrar
    {
        public static ModulePanelRegistrar Instance { get; } = new ModulePanelRegistrar();
        internal ModulePanelRegistrar() { }

        private ObservableCollection<ModulePanelDefinition> knownPanels = new();
        /// <summary>
        /// Each call returns a new wrapper around the same collection, so later registrations show
        /// up through any view already handed out.
        /// </summary>
        public ReadOnlyObservableCollection<ModulePanelDefinition> KnownPanels => new(knownPanels);
        internal void Register(ModulePanelDefinition panelDefinition)
        {
            knownPanels.Add(panelDefinition);
            Sort(knownPanels);
        }
        internal void Unregister(ModulePanelDefinition panelDefinition)
        {
            knownPanels.Remove(panelDefinition);
        }

        internal static void Sort(Collection<ModulePanelDefinition> panels)
        {
            var c = new ModulePanelToolTipComparer();
            // This is an exchange sort. iMin never leaves i, so every later element that compares
            // smaller is swapped into position i. Example: [Energy, Site] swaps to [Site, Energy],
            // since Site ranks 0 and Energy ranks 2. The closing Swap(i, iMin) exchanges an
            // element with itself.
            for (var i = 0; i < panels.Count - 1; i++)
            {
                var iMin = i;
                for (var j = i + 1; j < panels.Count; j++)
                {
                    var panel = panels[j];
                    if (c.Compare(panels[iMin], panel) == 1)
                        Swap(panels, iMin, j);
                }

                Swap(panels, i, iMin);
            }
        }
        private static void Swap<T>(Collection<T> col, int i, int j)
        {
            var x = col[i];
            col[i] = col[j];
            col[j] = x;
        }
    }
}

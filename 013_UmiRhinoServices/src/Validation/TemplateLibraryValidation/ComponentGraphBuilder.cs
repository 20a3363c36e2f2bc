/*
 * Flattens the component graph under a building template into a lazy sequence that
 * TemplateLibraryValidator deduplicates and checks. GetSubtree yields a node, picks the Children
 * overload that matches the node's runtime type, and recurses depth-first into each child, so a
 * template comes first, then its core zone's whole subtree, and so on. A null node ends its
 * branch, so unset references are skipped here and reported by the ruleset instead. A component
 * reachable along two paths is yielded twice.
 */
using System.Collections.Generic;
using System.Linq;
using Basilisk.Core;

namespace Umi.RhinoServices.Validation.TemplateLibraryValidation
{
    internal class ComponentGraphBuilder
    {
        public IEnumerable<LibraryComponent> GetSubtree(LibraryComponent root)
        {
            // Using dynamic binding here to call children since, generally,
            // we don't know that the type of the components are.
            // So the 'Children' methods that actually get called are the most
            // derived methods in this class, which will do a descent
            // into their child properties.
            if (root == null) yield break;

            yield return root;
            // The dynamic cast makes overload resolution happen at run time against the private
            // Children methods; a runtime type with no overload of its own binds to the
            // LibraryComponent one and becomes a leaf.
            IEnumerable<LibraryComponent> children = Children((dynamic)root);

            foreach (var component in children.SelectMany(GetSubtree))
            {
                yield return component;
            }
        }

        private IEnumerable<LibraryComponent> Children(BuildingTemplate template)
        {
            yield return template.Core;
            yield return template.Perimeter;
            yield return template.Structure;
            yield return template.Windows;
        }

        private IEnumerable<LibraryComponent> Children(LibraryComponent component)
        {
            // Leaf fallback, used for example for StructureInformation, which has no overload
            // here, so nothing below it is visited.
            yield break;
        }

        private IEnumerable<LibraryComponent> Children(WindowSettings window)
        {
            yield return window.AfnWindowAvailability;
            yield return window.Construction;
            yield return window.ShadingSystemAvailabilitySchedule;
            yield return window.ZoneMixingAvailabilitySchedule;
        }

        private IEnumerable<LibraryComponent> Children(YearSchedule year)
        {
            // Each part contributes its schedule; a part with a null schedule yields null, and
            // GetSubtree then drops it.
            return year.Parts.Select(part => part.Schedule);
        }

        private IEnumerable<LibraryComponent> Children(ZoneDefinition zone)
        {
            yield return zone.Conditioning;
            yield return zone.Constructions;
            yield return zone.DomesticHotWater;
            yield return zone.InternalMassConstruction;
            yield return zone.Loads;
            yield return zone.Ventilation;
        }

        private IEnumerable<LibraryComponent> Children(ZoneLoads loads)
        {
            yield return loads.EquipmentAvailabilitySchedule;
            yield return loads.LightsAvailabilitySchedule;
            yield return loads.OccupancySchedule;
        }

        private IEnumerable<LibraryComponent> Children(ZoneVentilation ventilation)
        {
            yield return ventilation.NatVentSchedule;
            yield return ventilation.ScheduledVentilationSchedule;
        }
    }
}

/*
 * Flattens every component collection of a Basilisk library into one sequence of LibraryComponent.
 */
using System.Collections.Generic;
using System.Linq;
using Basilisk.Core;

namespace Umi.RhinoMaster.Extensions
{
    public static class BasiliskExtensions
    {
        public static IEnumerable<LibraryComponent> AllComponents(this Library library)
        {
            // The Cast gives the chain a common element type, so each typed collection can be
            // concatenated after it. The result is lazy: it reads the collections only when
            // enumerated, in the listed order, and keeps any duplicates.
            return library.BuildingTemplates.Cast<LibraryComponent>()
                .Concat(library.DaySchedules)
                .Concat(library.DomesticHotWaterSettings)
                .Concat(library.GasMaterials)
                .Concat(library.GlazingMaterials)
                .Concat(library.OpaqueConstructions)
                .Concat(library.OpaqueMaterials)
                .Concat(library.StructureDefinitions)
                .Concat(library.VentilationSettings)
                .Concat(library.WeekSchedules)
                .Concat(library.WindowConstructions)
                .Concat(library.WindowSettings)
                .Concat(library.YearSchedules)
                .Concat(library.ZoneConditionings)
                .Concat(library.ZoneConstructionSets)
                .Concat(library.ZoneLoads)
                .Concat(library.Zones);
        }
    }
}

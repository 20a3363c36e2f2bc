/*
 * Holds the checks applied to each component after TemplateLibraryValidator has collected the
 * template graph. That validator calls Validate with a dynamic argument, so the overload for the
 * component's runtime type is chosen, and types without one fall to the LibraryComponent overload,
 * which reports nothing. Each overload is a lazy iterator that tests its fields in order and
 * yields one ValidationFailure per broken condition, so one component can produce several
 * failures, and no check runs until the result is enumerated. Null references are checked here
 * because ComponentGraphBuilder silently skips them.
 */
using System.Collections.Generic;
using System.Linq;
using Basilisk.Core;

namespace Umi.RhinoServices.Validation.TemplateLibraryValidation
{
    /// <summary>Implements the default set of validation rules that a component can apply to itself.</summary>
    public class DefaultTemplateLibraryValidationRuleset : ITemplateLibraryValidationRuleset
    {
        public IEnumerable<ValidationFailure> Validate(BuildingTemplate template)
        {
            // A template that lacks both its core and its perimeter zone yields two failures, with
            // the core failure first.
            if (template.Core == null)
            {
                yield return new ValidationFailure(template, $"Building template '{template.Name}' has no set core zone");
            }

            if (template.Perimeter == null)
            {
                yield return new ValidationFailure(template, $"Building template '{template.Name}' has no set perimeter zone");
            }
        }

        public IEnumerable<ValidationFailure> Validate(LibraryComponent component)
        {
            // Catch-all for components with no specific rules, so every LibraryComponent resolves
            // to some overload.
            yield break;
        }

        public IEnumerable<ValidationFailure> Validate(StructureInformation structure)
        {
            // The comparison is exact equality, so only a ratio of exactly zero fails; an empty
            // MassRatios list yields no failure, and several zero ratios still yield only one.
            if (structure.MassRatios.Any(mr => mr.NormalRatio == 0))
            {
                yield return new ValidationFailure(structure, $"Structure definition '{structure.Name}' has at least one material with zero normal mass ratio (all must be nonzero)");
            }
        }

        public IEnumerable<ValidationFailure> Validate(WeekSchedule week)
        {
            // Reports once, however many days are null.
            if (week.Days.Any(day => day == null))
            {
                yield return new ValidationFailure(week, $"Week schedule '{week.Name}' has at least one unset day");
            }
        }

        public IEnumerable<ValidationFailure> Validate(WindowSettings settings)
        {
            // The four window references are checked independently, so a settings object with none
            // of them set yields four failures.
            if (settings.AfnWindowAvailability == null)
            {
                yield return new ValidationFailure(settings, $"Window settings '{settings.Name}' has no set AFN schedule");
            }

            if (settings.Construction == null)
            {
                yield return new ValidationFailure(settings, $"Window settings '{settings.Name}' has no set window construction");
            }

            if (settings.ShadingSystemAvailabilitySchedule == null)
            {
                yield return new ValidationFailure(settings, $"Window settings '{settings.Name}' has no set shading schedule");
            }

            if (settings.ZoneMixingAvailabilitySchedule == null)
            {
                yield return new ValidationFailure(settings, $"Window settings '{settings.Name}' has no set zone mixing schedule");
            }
        }

        public IEnumerable<ValidationFailure> Validate(ZoneConditioning conditioning)
        {
            // Zero and negative values both fail; for example, a cooling value of 0 with a heating
            // value of 3.2 gives exactly one failure, for cooling.
            if (conditioning.CoolingCoeffOfPerf <= 0)
            {
                yield return new ValidationFailure(conditioning, $"Zone conditioning settings '{conditioning.Name}' has a nonpositive coefficient of cooling performance");
            }

            if (conditioning.HeatingCoeffOfPerf <= 0)
            {
                yield return new ValidationFailure(conditioning, $"Zone conditioning settings '{conditioning.Name}' has a nonpositive coefficient of heating performance");
            }
        }

        public IEnumerable<ValidationFailure> Validate(ZoneDefinition zone)
        {
            // Only ventilation is required here; other null zone references, such as loads, pass
            // this check.
            if (zone.Ventilation == null)
            {
                yield return new ValidationFailure(zone, $"Zone definition '{zone.Name}' has no set ventilation settings");
            }
        }

        public IEnumerable<ValidationFailure> Validate(ZoneLoads loads)
        {
            // Only the equipment schedule is checked; null lights or occupancy schedules yield
            // nothing.
            if (loads.EquipmentAvailabilitySchedule == null)
            {
                yield return new ValidationFailure(loads, $"Loads settings '{loads.Name}' has no set equipment schedule");
            }
        }

        public IEnumerable<ValidationFailure> Validate(ZoneVentilation ventilation)
        {
            if (ventilation.NatVentSchedule == null)
            {
                yield return new ValidationFailure(ventilation, $"Ventilation settings '{ventilation.Name}' has no set natural ventilation schedule");
            }

            if (ventilation.ScheduledVentilationSchedule == null)
            {
                yield return new ValidationFailure(ventilation, $"Ventilation settings '{ventilation.Name}' has no set scheduled ventilation schedule");
            }
        }
    }
}

/*
 * Maps a Basilisk template library onto an ArchsimLib library, in which parts refer to one another
 * by name rather than by object. Materials, constructions, schedules, zones and window settings
 * are copied field by field, with each referenced object replaced by its Name. Window
 * constructions are reduced to simple-glazing values computed from their layers.
 * VerifyZoneConstructions then checks, ignoring case, that every construction name a zone uses and
 * every material a layer names exists, and gathers all gaps into one exception.
 */
using A = ArchsimLib;
using B = Basilisk.Core;

namespace Umi.Energy.BasiliskInterop
{
    /// <summary>Turns a Basilisk template library and its parts into ArchsimLib's, which name their components.</summary>
    public static class Conversion
    {
        public static A.Library Convert(this B.Library library)
        {
            var lib = new A.Library();
            // Only opaque materials are copied. Roughness defaults to "MediumRough" when unset,
            // and thermal emittance is stored as ArchsimLib's thermal absorptance.
            lib.Materials.AddRange(library.OpaqueMaterials.Select(m => new A.Material
            {
                Name = m.Name, Roughness = m.Roughness ?? "MediumRough", Conductivity = m.Conductivity, Density = m.Density, SpecificHeat = m.SpecificHeat,
                ThermalAbsorptance = m.ThermalEmittance, SolarAbsorptance = m.SolarAbsorptance, VisibleAbsorptance = m.VisibleAbsorptance
            }));
            lib.Constructions.AddRange(library.OpaqueConstructions.Select(c => new A.Construction
            {
                Name = c.Name,
                Layers = c.Layers.Select(l => new A.MaterialLayer { Material = l.Material?.Name, Thickness = l.Thickness }).ToList()
            }));
            lib.GlazingConstructions.AddRange(library.WindowConstructions.Select(Glazing));
            lib.DaySchedules.AddRange(library.DaySchedules.Select(d => new A.ScheduleDay { Name = d.Name, Values = d.Values }));
            // A null day stays a null name, so each day keeps its position in the week.
            lib.WeekSchedules.AddRange(library.WeekSchedules.Select(w => new A.ScheduleWeek { Name = w.Name, Days = w.Days.Select(d => d?.Name).ToArray() }));
            lib.YearSchedules.AddRange(library.YearSchedules.Select(y => new A.ScheduleYear
            {
                Name = y.Name,
                Parts = y.Parts.Select(p => new A.ScheduleYearPart { FromMonth = p.FromMonth, FromDay = p.FromDay, ToMonth = p.ToMonth, ToDay = p.ToDay, WeekSchedule = p.Schedule?.Name }).ToList()
            }));
            // These method groups resolve to the zone and window-settings overloads of Convert
            // below.
            lib.ZoneDefinitions.AddRange(library.Zones.Select(Convert));
            lib.WindowSettings.AddRange(library.WindowSettings.Select(Convert));
            return lib;
        }

        /// <summary>A zone's parts by name; a gain switched off or missing is 0, other missing parts keep ArchsimLib's defaults.</summary>
        public static A.ZoneDefinition Convert(B.ZoneDefinition zone)
        {
            var z = new A.ZoneDefinition { Name = zone.Name };
            // Without a constructions block, the five construction names keep ArchsimLib's
            // defaults.
            if (zone.Constructions is { } c)
            {
                z.Materials.FacadeConstruction = c.Facade?.Name;
                z.Materials.GroundConstruction = c.Ground?.Name;
                z.Materials.PartitionConstruction = c.Partition?.Name;
                z.Materials.RoofConstruction = c.Roof?.Name;
                z.Materials.SlabConstruction = c.Slab?.Name;
            }
            if (zone.InternalMassConstruction != null) z.Materials.InternalMassConstruction = zone.InternalMassConstruction.Name;
            var l = zone.Loads;
            // A gain counts only when its flag is on. With no loads block the densities become 0
            // and the schedule names become null.
            z.Loads.PeopleDensity = l is { IsPeopleOn: true } ? l.PeopleDensity : 0;
            z.Loads.OccupancySchedule = l?.OccupancySchedule?.Name;
            z.Loads.LightingPowerDensity = l is { IsLightingOn: true } ? l.LightingPowerDensity : 0;
            z.Loads.LightsSchedule = l?.LightsAvailabilitySchedule?.Name;
            z.Loads.EquipmentPowerDensity = l is { IsEquipmentOn: true } ? l.EquipmentPowerDensity : 0;
            z.Loads.EquipmentSchedule = l?.EquipmentAvailabilitySchedule?.Name;
            var w = zone.DomesticHotWater;
            z.Loads.DhwFlowRatePerFloorArea = w is { IsOn: true } ? w.FlowRatePerFloorArea : 0;
            z.Loads.DhwSchedule = w?.WaterSchedule?.Name;
            // Supply and inlet temperatures are copied only when a hot-water block exists;
            // otherwise the defaults remain.
            if (w != null) (z.Loads.DhwSupplyTemperature, z.Loads.DhwInletTemperature) = (w.WaterSupplyTemperature, w.WaterTemperatureInlet);
            if (zone.Conditioning is { } k)
            {
                z.Conditioning.HeatingSetpoint = k.HeatingSetpoint;
                z.Conditioning.CoolingSetpoint = k.CoolingSetpoint;
            }
            if (zone.Ventilation is { } v)
            {
                z.Ventilation.Infiltration = v.Infiltration;
                z.Ventilation.IsScheduledVentilationOn = v.IsScheduledVentilationOn;
                z.Ventilation.ScheduledVentilationAch = v.ScheduledVentilationAch;
                z.Ventilation.ScheduledVentilationSchedule = v.ScheduledVentilationSchedule?.Name;
            }
            return z;
        }

        public static A.WindowSettings Convert(B.WindowSettings window) =>
            new() { Name = window.Name, Construction = window.Construction?.Name };

        /// <summary>Throws when a zone names a construction, or a construction a material, the library lacks.</summary>
        public static void VerifyZoneConstructions(this A.Library library)
        {
            // Local helper: a null name never matches, and names compare ignoring case.
            bool Has<T>(List<T> list, string name) where T : A.LibraryItem => name != null && list.Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            var missing = new List<string>();
            foreach (var z in library.ZoneDefinitions)
            {
                var m = z.Materials;
                var names = new[] { ("facade", m.FacadeConstruction), ("partition", m.PartitionConstruction), ("slab", m.SlabConstruction), ("ground", m.GroundConstruction), ("roof", m.RoofConstruction) };
                // Internal mass construction is required only when the zone exposes some internal
                // mass area.
                if (m.InternalMassExposedPerFloorArea > 0) names = names.Append(("internal mass", m.InternalMassConstruction)).ToArray();
                missing.AddRange(names.Where(n => !Has(library.Constructions, n.Item2)).Select(n => $"zone '{z.Name}': {n.Item1} construction '{n.Item2}'"));
            }
            foreach (var c in library.Constructions)
                missing.AddRange(c.Layers.Where(l => !Has(library.Materials, l.Material)).Select(l => $"construction '{c.Name}': material '{l.Material}'"));
            // Every missing name is reported at once, joined by semicolons.
            if (missing.Count > 0) throw new InvalidOperationException("The library lacks: " + string.Join("; ", missing));
        }

        static readonly Dictionary<string, double> GasConductivity = new(StringComparer.OrdinalIgnoreCase) { ["Air"] = 0.0241, ["Argon"] = 0.0162, ["Krypton"] = 0.0088, ["Xenon"] = 0.0051 };

        /// <summary>
        /// A simple glazing from the layers (outside to inside): U from the film, pane and gap resistances (gap: gas conduction
        /// plus radiation between the facing panes); SHGC the solar transmittance plus the absorbed share that flows inward;
        /// visible transmittance the product of the panes'.
        /// </summary>
        static A.GlazingConstruction Glazing(B.WindowConstruction c)
        {
            // Outside and inside film resistances, and the linearised radiative coefficient 4σT³
            // at 283 K, about 5.14.
            const double rOut = 0.04, rIn = 0.13, hRad = 4 * 5.67e-8 * 283 * 283 * 283;
            var layers = c.Layers;
            var r = new double[layers.Count];
            for (var i = 0; i < layers.Count; i++)
            {
                var t = layers[i].Thickness;
                if (layers[i].Material is B.GasMaterial gas)
                {
                    // Emissivities facing the gap come from the back of the pane before it and the
                    // front of the pane after it. Each is 0.84 when no pane is adjacent or its
                    // value is not positive.
                    var e1 = i > 0 && layers[i - 1].Material is B.GlazingMaterial g1 && g1.IREmissivityBack > 0 ? g1.IREmissivityBack : 0.84;
                    var e2 = i + 1 < layers.Count && layers[i + 1].Material is B.GlazingMaterial g2 && g2.IREmissivityFront > 0 ? g2.IREmissivityFront : 0.84;
                    var k = GasConductivity.TryGetValue(gas.GasType ?? "Air", out var gk) ? gk : GasConductivity["Air"];
                    // Gap resistance is the inverse of conduction k/t plus radiation
                    // hRad/(1/e1+1/e2-1). For 12 mm of air with both emissivities 0.84, that is
                    // 2.01 + 5.14/1.381 ≈ 5.73, so r ≈ 0.175.
                    r[i] = 1 / (k / t + hRad / (1 / e1 + 1 / e2 - 1));
                }
                else r[i] = t / layers[i].Material.Conductivity;
            }
            // Resistances add in series. Two 6 mm panes of conductivity 1 around that gap give
            // 0.006 + 0.175 + 0.006, which with the films totals 0.357, so U ≈ 2.8.
            var u = 1 / (rOut + rIn + r.Sum());
            double incident = 1, visible = 1, inward = 0, before = rOut;
            for (var i = 0; i < layers.Count; i++)
            {
                if (layers[i].Material is B.GlazingMaterial g)
                {
                    // The share of the radiation reaching this pane that it absorbs, times the
                    // fraction that flows inward. That fraction is estimated as U times the
                    // resistance from outside to the middle of the pane.
                    inward += incident * (1 - g.SolarTransmittance - g.SolarReflectanceFront) * u * (before + r[i] / 2);
                    // Solar radiation passed on to the next pane; after the loop this is the total
                    // direct transmittance.
                    incident *= g.SolarTransmittance;
                    visible *= g.VisibleTransmittance;
                }
                // Accumulates the resistance outward of the next layer, gas gaps included.
                before += r[i];
            }
            // SHGC adds the direct transmittance and the absorbed share flowing inward.
            return new A.GlazingConstruction { Name = c.Name, UFactor = u, SHGC = incident + inward, VisibleTransmittance = visible };
        }
    }
}

/*
 * Builds per-material tables of embodied energy and carbon for years 0 to 100 and answers point
 * queries against them. Both constructors copy a Basilisk material's properties and fill the same
 * 101-row table. Year 0 holds the base value; years that fall on the material's substitution
 * timestep hold the base scaled by the next factor of a repeating pattern; all other years hold 0.
 * The getters read that table by exact year match.
 */
using System.Collections.Generic;
using Rhino;
using Basilisk;
using Basilisk.Core;

namespace EmbodiedUmi
{
    /// <summary>
    /// One row of the yearly table: the year and the energy and carbon charged in that year.
    /// </summary>
    class EMaterialEntry
    {
        public double year;
        public double eenergy;
        public double ecarbon;
    }
    public class EMaterial
    {
        public string Matname = "";
        public double Density;
        public double EmbodiedEnergy;
        public double EmbodiedCarbon;
        public double TransportDist;
        public double TransportEnergy;
        public double TransportCarbon;
        /// <summary>
        /// The yearly table, always 101 rows for years 0 to 100 in order, and set only by the
        /// constructors. The getters rely on it being non-empty and sorted.
        /// </summary>
        private List<EMaterialEntry> e = new List<EMaterialEntry>();
        public EMaterial(OpaqueMaterial _om)
        {
            Matname = _om.Name;
            Density = _om.Density;
            EmbodiedEnergy = _om.EmbodiedEnergy;
            EmbodiedCarbon = _om.EmbodiedCarbon;
            TransportDist = _om.TransportDistance;
            TransportEnergy = _om.TransportEnergy;
            TransportCarbon = _om.TransportCarbon;

            int subsCounter = 0;
            for (int i = 0; i < 101; i++)
            {
                EMaterialEntry eit = new EMaterialEntry();
                eit.year = i;
                if (i == 0)
                {
                    // The base value is the embodied amount plus the transport amount times
                    // TransportDistance divided by 1000. For example, embodied energy 5, transport
                    // energy 0.2 and distance 500 give 5 + 0.2 × 500 / 1000 = 5.1.
                    eit.eenergy = _om.EmbodiedEnergy + _om.TransportEnergy * _om.TransportDistance / 1000;
                    eit.ecarbon = _om.EmbodiedCarbon + _om.TransportCarbon * _om.TransportDistance / 1000;

                }
                else if (i % _om.SubstitutionTimestep == 0)
                {

                    // subsCounter steps through the pattern once per substitution year and wraps
                    // after the last factor. With timestep 10 and pattern [0.5, 1.0], year 10 uses
                    // 0.5, year 20 uses 1.0 and resets the counter, and year 30 uses 0.5 again. A
                    // one-factor pattern uses that factor every time.
                    if (subsCounter == _om.SubstitutionRatePattern.Length - 1)
                    {
                        eit.eenergy = _om.SubstitutionRatePattern[
                        _om.SubstitutionRatePattern.Length - 1] * (_om.EmbodiedEnergy + _om.TransportEnergy * _om.TransportDistance / 1000);
                        eit.ecarbon = _om.SubstitutionRatePattern[
                        _om.SubstitutionRatePattern.Length - 1] * (_om.EmbodiedCarbon + _om.TransportCarbon * _om.TransportDistance / 1000);
                        subsCounter = 0;
                    }
                    else
                    {
                        // The pattern is read from index 0, so it needs at least one factor once
                        // any substitution year occurs.
                        eit.eenergy = _om.SubstitutionRatePattern[subsCounter]
                        * (_om.EmbodiedEnergy + _om.TransportEnergy * _om.TransportDistance / 1000);
                        eit.ecarbon = _om.SubstitutionRatePattern[subsCounter]
                        * (_om.EmbodiedCarbon + _om.TransportCarbon * _om.TransportDistance / 1000);
                        subsCounter++;
                    }
                }
                else
                {
                    // Years between substitutions carry nothing, so a sum over years counts only
                    // the base year and the substitution years.
                    eit.eenergy = 0;
                    eit.ecarbon = 0;
                }

                // Rows are added in year order, which the first-row and last-row range checks in
                // the getters depend on.
                e.Add(eit);
            }
        }

        /// <summary>
        /// Builds the same table as the opaque constructor, from the glazing material's matching
        /// properties.
        /// </summary>
        public EMaterial(GlazingMaterial _om)
        {
            Matname = _om.Name;
            Density = _om.Density;
            EmbodiedEnergy = _om.EmbodiedEnergy;
            EmbodiedCarbon = _om.EmbodiedCarbon;
            TransportDist = _om.TransportDistance;
            TransportEnergy = _om.TransportEnergy;
            TransportCarbon = _om.TransportCarbon;

            int subsCounter = 0;
            for (int i = 0; i < 101; i++)
            {
                EMaterialEntry eit = new EMaterialEntry();
                eit.year = i;
                if (i == 0)
                {
                    eit.eenergy = _om.EmbodiedEnergy + _om.TransportEnergy * _om.TransportDistance / 1000;
                    eit.ecarbon = _om.EmbodiedCarbon + _om.TransportCarbon * _om.TransportDistance / 1000;

                }
                else if (i % _om.SubstitutionTimestep == 0)
                {

                    if (subsCounter == _om.SubstitutionRatePattern.Length - 1)
                    {
                        eit.eenergy = _om.SubstitutionRatePattern[
                        _om.SubstitutionRatePattern.Length - 1] * (_om.EmbodiedEnergy + _om.TransportEnergy * _om.TransportDistance / 1000);
                        eit.ecarbon = _om.SubstitutionRatePattern[
                        _om.SubstitutionRatePattern.Length - 1] * (_om.EmbodiedCarbon + _om.TransportCarbon * _om.TransportDistance / 1000);
                        subsCounter = 0;
                    }
                    else
                    {
                        eit.eenergy = _om.SubstitutionRatePattern[subsCounter]
                        * (_om.EmbodiedEnergy + _om.TransportEnergy * _om.TransportDistance / 1000);
                        eit.ecarbon = _om.SubstitutionRatePattern[subsCounter]
                        * (_om.EmbodiedCarbon + _om.TransportCarbon * _om.TransportDistance / 1000);
                        subsCounter++;
                    }
                }
                else
                {
                    eit.eenergy = 0;
                    eit.ecarbon = 0;
                }

                e.Add(eit);
            }
        }

        public double GetEenergyAtYear(double year)
        {
            // Years before the first row or after the last row (0 and 100) return 0 without a
            // scan.
            if (year < e[0].year) return 0;
            if (year > e[e.Count - 1].year) return 0;

            // A linear scan for an exact match; a fractional year such as 2.5 finds no row and
            // returns 0.
            int id = -1;
            for (int i = 0; i < e.Count; i++)
            {
                if (e[i].year == year) { id = i; break; }
            }
            if (id >= 0) return e[id].eenergy;
            return 0;
        }

        /// <summary>
        /// Carbon counterpart of GetEenergyAtYear, with the same range check and exact-match
        /// lookup.
        /// </summary>
        public double GetEcarbonAtYear(double year)
        {
            if (year < e[0].year) return 0;
            if (year > e[e.Count - 1].year) return 0;

            int id = -1;
            for (int i = 0; i < e.Count; i++)
            {
                if (e[i].year == year) { id = i; break; }
            }
            if (id >= 0) return e[id].ecarbon;
            return 0;
        }
    }
}

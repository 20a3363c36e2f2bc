/*
 * Models a layered construction as a list of materials with thicknesses and computes its embodied
 * energy and carbon for a given year. Layers come one at a time through AddMaterial, or from a
 * Basilisk opaque or window construction, and each path adds to the running thickness and weight
 * totals. The year queries weigh each layer's yearly value from EMaterial by density times
 * thickness. They then add the assembly-level figures, scaled by a mass-weighted ratio of each
 * layer's yearly value to its year-0 value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Basilisk;
using Basilisk.Core;

namespace EmbodiedUmi
{
    public class EMaterialAssembly
    {
        /// <summary>
        /// Layers in the order they were added; the year queries iterate over all of them.
        /// </summary>
        public List<EMAssemblyEntry> Mats = new List<EMAssemblyEntry>();
        /// <summary>
        /// Running sums over every added layer, and Totalweight is the divisor for each layer's
        /// share in the year queries. Nothing resets these sums, so loading a template into an
        /// assembly that already has layers appends to both the list and the totals.
        /// </summary>
        public double Totalthick;
        public double Totalweight;
        public double AssemblyEnergy;
        public double DisassemblyEnergy;
        public double AssemblyCarbon;
        public double DisassemblyCarbon;
        public string AssName = "";

        public EMaterialAssembly() { }

        /// <summary>
        /// Sums each layer's yearly value times density times thickness. It then adds
        /// AssemblyEnergy and, after year 0, DisassemblyEnergy, each scaled by sumweight.
        /// </summary>
        public double GetEenergyAtYear(double year)
        {
            double eenergy = 0;
            double sumweight = 0;

            foreach (EMAssemblyEntry m in Mats)
            {
                double meenergy = m.Mat.GetEenergyAtYear(year);
                double weight = m.Mat.Density;
                double thick = m.Thickness;

                eenergy += (meenergy * weight * thick);
                // For each layer with a nonzero value this year, sumweight adds that value's ratio
                // to the year-0 value times the layer's share of Totalweight. Example: layers
                // weigh 60 and 40, so Totalweight is 100. In year 30 only the first layer has a
                // value, equal to its year-0 value, so sumweight = 1 × 0.6 = 0.6. In year 0 every
                // nonzero layer has ratio 1.
                if (meenergy != 0) sumweight += (meenergy / m.Mat.GetEenergyAtYear(0) * (weight * thick / Totalweight));
            }

            eenergy += (AssemblyEnergy * sumweight);

            // At year 0 only the assembly term is added. In later years the disassembly term is
            // added too, scaled by the same sumweight, so a year in which no layer has a value
            // adds neither term.
            if (year != 0) eenergy += (DisassemblyEnergy * sumweight);

            return eenergy;
        }

        /// <summary>
        /// Same weighting as GetEenergyAtYear, applied to carbon values and to the carbon assembly
        /// and disassembly figures.
        /// </summary>
        public double GetEcarbonAtYear(double year)
        {
            double ecarbon = 0;
            double sumweight = 0;

            foreach (EMAssemblyEntry m in Mats)
            {
                double mecarbon = m.Mat.GetEcarbonAtYear(year);
                double weight = m.Mat.Density;
                double thick = m.Thickness;

                ecarbon += (mecarbon * weight * thick);
                if (mecarbon != 0) sumweight += (mecarbon / m.Mat.GetEcarbonAtYear(0) * (weight * thick / Totalweight));
            }

            ecarbon += (AssemblyCarbon * sumweight);

            if (year != 0) ecarbon += (DisassemblyCarbon * sumweight);

            return ecarbon;
        }

        /// <summary>
        /// Thickness t times the material's density sets both the entry weight and the Totalweight
        /// increment, so the two agree with the weights the year queries use.
        /// </summary>
        public void AddMaterial(EMaterial m, double t)
        {
            EMAssemblyEntry entry = new EMAssemblyEntry();
            entry.Mat = m;
            entry.Thickness = t;
            entry.Weight = m.Density * t;
            Totalthick += t;
            Totalweight += (m.Density * t);
            Mats.Add(entry);
        }

        /// <summary>
        /// Overwrites the name and the assembly and disassembly figures, then appends one entry per
        /// layer, with an EMaterial built from that layer's opaque material.
        /// </summary>
        public void FromSLTemplate(OpaqueConstruction _oc)
        {
            AssName = _oc.Name;
            AssemblyEnergy = _oc.AssemblyEnergy;
            DisassemblyEnergy = _oc.DisassemblyEnergy;
            AssemblyCarbon = _oc.AssemblyCarbon;
            DisassemblyCarbon = _oc.DisassemblyCarbon;

            foreach (MaterialLayer<OpaqueMaterial> ocm in _oc.Layers)
            {
                EMaterial em = new EMaterial(ocm.Material);
                EMAssemblyEntry e = new EMAssemblyEntry();
                e.Mat = em;
                e.Thickness = ocm.Thickness;
                e.Weight = em.Density * ocm.Thickness;
                Totalthick += ocm.Thickness;
                Totalweight += (em.Density * ocm.Thickness);
                Mats.Add(e);
            }
        }

        public void FromSLTemplate(WindowConstruction _oc)
        {
            if (_oc == null)
                throw new ArgumentNullException(nameof(_oc));

            AssName = _oc.Name;
            AssemblyEnergy = _oc.AssemblyEnergy;
            DisassemblyEnergy = _oc.DisassemblyEnergy;
            AssemblyCarbon = _oc.AssemblyCarbon;
            DisassemblyCarbon = _oc.DisassemblyCarbon;

            // Only layers holding a GlazingMaterial become entries; all other layers add nothing
            // to Mats, Totalthick or Totalweight.
            var glazingLayers = _oc.Layers
                .Where(layer => layer.Material is GlazingMaterial);

            foreach (MaterialLayer<WindowMaterialBase> ocm in glazingLayers)
            {
                EMaterial em = new EMaterial((GlazingMaterial)ocm.Material);
                EMAssemblyEntry e = new EMAssemblyEntry();
                e.Mat = em;
                e.Thickness = ocm.Thickness;
                e.Weight = em.Density * ocm.Thickness;
                Totalthick += ocm.Thickness;
                Totalweight += (em.Density * ocm.Thickness);
                Mats.Add(e);
            }
        }
    }
}

/*
 * Prices a structural system as a list of materials, each with a low and a high quantity, for a
 * given year. AddMaterial or FromSLTemplate fill Materials and add each component's quantity times
 * density to TotalweightL or TotalweightH. The four getters sum each material's year value times
 * its quantity, then add the assembly term and, for any year other than 0, the disassembly term,
 * each scaled by a weight-weighted ratio of each material's year value to its year-0 value. The
 * weighting divides by the totals, so materials are added before the getters run.
 */
using System.Collections.Generic;
using Rhino;
using Basilisk.Core;

namespace EmbodiedUmi
{
    /// <summary>
    /// Holds one material with its low and high quantities and the matching weights, each quantity
    /// times density.
    /// </summary>
    public class EStructureComp
    {
        public EMaterial Mat;
        public double QuantityL;
        public double QuantityH;
        public double WeightL;
        public double WeightH;
    }

    public class EStructureAssembly
    {
        public List<EStructureComp> Materials = new List<EStructureComp>();
        /// <summary>
        /// These running weight sums only ever grow as materials are added and are never reduced.
        /// </summary>
        public double TotalweightL = 0;
        public double TotalweightH = 0;
        public double AssemblyEnergy;
        public double DisassemblyEnergy;
        public double AssemblyCarbon;
        public double DisassemblyCarbon;
        public string StrName = "";

        /// <summary>
        /// Suppose one material has quantity 2, density 500 and value 10 this year, 5 at year 0.
        /// The sum is 20; its weight share is 1000/1000 = 1 and its ratio is 2, so thisE is 2 and
        /// an assembly energy of 3 adds 6.
        /// </summary>
        public double GetLowEenergyAtYear(double year)
        {
            double cumulativeE = 0;
            double thisE = 0;

            foreach (EStructureComp item in this.Materials)
            {
                double thisenergy = item.Mat.GetEenergyAtYear(year);
                double thisdensity = item.Mat.Density;
                double thisquantity = item.QuantityL;

                cumulativeE += thisenergy * thisquantity;

                // A material whose year value is 0 adds nothing to the weighting.
                if (thisenergy != 0)
                {
                    thisE += (thisenergy / item.Mat.GetEenergyAtYear(0) * (thisquantity * thisdensity / this.TotalweightL));
                }
                
            }
            cumulativeE += (this.AssemblyEnergy * thisE);
            // Year 0 counts only the assembly term; every other year also adds disassembly.
            if (year != 0)
            {
                cumulativeE += (this.DisassemblyEnergy * thisE);
            }
            
            return cumulativeE;
        }

        /// <summary>
        /// This works like GetLowEenergyAtYear but with QuantityH and TotalweightH.
        /// </summary>
        public double GetHighEenergyAtYear(double year)
        {
            double cumulativeE = 0;
            double thisE = 0;

            foreach (EStructureComp item in this.Materials)
            {
                double thisenergy = item.Mat.GetEenergyAtYear(year);
                double thisdensity = item.Mat.Density;
                double thisquantity = item.QuantityH;

                cumulativeE += thisenergy * thisquantity;

                if (thisenergy != 0)
                {
                    thisE += (thisenergy / item.Mat.GetEenergyAtYear(0) * (thisquantity * thisdensity / this.TotalweightH));
                }

            }
            cumulativeE += (this.AssemblyEnergy * thisE);

            if (year != 0)
            {
                cumulativeE += (this.DisassemblyEnergy * thisE);
            }

            return cumulativeE;
        }

        /// <summary>
        /// This is the carbon counterpart of GetLowEenergyAtYear, reading Mat.Density inline.
        /// </summary>
        public double GetLowEcarbonAtYear(double year)
        {
            double cumulativec = 0;
            double thisE = 0;

            foreach (EStructureComp item in this.Materials)
            {
                double thiscarbon = item.Mat.GetEcarbonAtYear(year);
                double thisquantity = item.QuantityL;

                cumulativec += thiscarbon * thisquantity;

                if (thiscarbon != 0)
                {
                    thisE += (thiscarbon / item.Mat.GetEcarbonAtYear(0) * (thisquantity * item.Mat.Density / this.TotalweightL));
                }
            }
            cumulativec += (this.AssemblyCarbon * thisE);

            if (year != 0)
            {
                cumulativec += (this.DisassemblyCarbon * thisE);
            }
            return cumulativec;
        }

        /// <summary>
        /// This is the carbon version using the high quantities, with disassembly added for any
        /// year other than 0.
        /// </summary>
        public double GetHighEcarbonAtYear(double year)
        {
            double cumulativec = 0;
            double thisE = 0;

            foreach (EStructureComp item in this.Materials)
            {
                double thiscarbon = item.Mat.GetEcarbonAtYear(year);
                double thisquantity = item.QuantityH;

                cumulativec += thiscarbon * thisquantity;

                if (thiscarbon != 0)
                {
                    thisE += (thiscarbon / item.Mat.GetEcarbonAtYear(0) * (thisquantity * item.Mat.Density / this.TotalweightH));
                }
            }
            cumulativec += (this.AssemblyCarbon * thisE);

            if (year != 0)
            {
                cumulativec += (this.DisassemblyCarbon * thisE);
            }
            return cumulativec;
        }

        /// <summary>
        /// Adds to TotalweightL and TotalweightH, as FromSLTemplate does.
        /// </summary>
        public void AddMaterial(EMaterial m, double lq, double hq)
        {
            EStructureComp w = new EStructureComp();
            w.Mat = m;
            w.QuantityL = lq;
            w.QuantityH = hq;
            // Each weight uses the material's Density at the moment it is added.
            w.WeightL = lq * m.Density;
            w.WeightH = hq * m.Density;
           
            TotalweightL += w.WeightL;
            TotalweightH += w.WeightH;
            this.Materials.Add(w);
        }

        /// <summary>
        /// Copies the name and the assembly and disassembly values. It then wraps each mass ratio's
        /// material in a new EMaterial, with NormalRatio as the low quantity and HighLoadRatio as
        /// the high one, and appends to any existing Materials and totals.
        /// </summary>
        public void FromSLTemplate(StructureInformation _st) 
        {
            this.StrName = _st.Name;
            this.AssemblyCarbon = _st.AssemblyCarbon;
            this.AssemblyEnergy = _st.AssemblyEnergy;
            this.DisassemblyCarbon = _st.DisassemblyCarbon;
            this.DisassemblyEnergy = _st.DisassemblyEnergy;

            foreach (Basilisk.Core.MassRatios m in _st.MassRatios)
            {
                EMaterial em = new EMaterial(m.Material);

                EStructureComp w = new EStructureComp();
                w.Mat = em;
                w.QuantityL = m.NormalRatio;
                w.QuantityH = m.HighLoadRatio;
                w.WeightL = m.NormalRatio * em.Density;
                w.WeightH = m.HighLoadRatio * em.Density;
                
                TotalweightL += m.NormalRatio * em.Density;
                TotalweightH += m.HighLoadRatio * em.Density;
                this.Materials.Add(w);
            }
        }

    }

    public class EMAssemblyEntry
    {
        public EMaterial Mat;
        public double Thickness;
        public double Weight;
    }
}

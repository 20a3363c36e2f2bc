/*
 * Wraps an UmiDataSeries for Grasshopper wires, copying its values on Duplicate and giving a
 * readable label that lists only the non-empty fields.
 */
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel.Types;

using Umi.Core;

namespace Umi.Grasshopper.Goo
{
    public class SeriesGoo : GH_Goo<UmiDataSeries>
    {
        public override IGH_Goo Duplicate()
        {
            // ToArray copies the values into a new array, so changing the copy's data leaves the
            // original untouched. The strings are immutable and can be shared.
            var clone = new UmiDataSeries
            {
                Name = Value.Name,
                Data = Value.Data.ToArray(),
                Units = Value.Units,
                Resolution = Value.Resolution,
            };
            return new SeriesGoo { Value = clone };
        }

        public override bool IsValid
        {
            get
            {
                return true;
            }
        }

        public override string ToString()
        {
            // An empty resolution or units string is left out. Example: the name Energy,
            // resolution hourly and no units gives "Series: Energy, hourly".
            var info = new List<string> { Value.Name };

            if (!string.IsNullOrEmpty(Value.Resolution))
                info.Add(Value.Resolution);
            if (!string.IsNullOrEmpty(Value.Units))
                info.Add(Value.Units);

            return "Series: " + string.Join(", ", info);
        }

        public override string TypeDescription
        {
            get
            {
                return "An UMI chosen series";
            }
        }

        public override string TypeName
        {
            get
            {
                return "UmiDataSeries";
            }
        }
    }
}

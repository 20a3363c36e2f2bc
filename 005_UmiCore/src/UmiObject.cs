using System.Collections.Generic;
using System.Linq;

namespace Umi.Core
{
    public class UmiObject : IUmiObject
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public IDictionary<string, UmiDataSeries>? Data { get; set; }

        /// <summary>
        /// Series are keyed by their own names; two series with one name throw.
        /// </summary>
        public static UmiObject Create(string name, string id, IEnumerable<UmiDataSeries> series) {
            return new UmiObject { Name = name, Id = id, Data = series.ToDictionary(s => s.Name) };
        }
    }
}

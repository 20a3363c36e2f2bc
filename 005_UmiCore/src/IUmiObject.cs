/*
 * Contract for objects with a settable name, id and optional named data series.
 */
using System.Collections.Generic;

namespace Umi.Core
{
    public interface IUmiObject
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public IDictionary<string, UmiDataSeries>? Data { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace Umi.Core
{
    public class UmiDataSeries
    {
        public string Name { get; set; }
        public IList<double> Data { get; set; }
        public string Units { get; set; }
        public string Resolution { get; set; }

        /// <summary>
        /// Each key must be its series' own name, since StoreData writes the name and GetObjects
        /// keys by it; every series needs data.
        /// </summary>
        public static void ValidateSeriesDictionary(IDictionary<string, UmiDataSeries> series) {
            if (series == null) {
                throw new ArgumentNullException(nameof(series));
            }
            foreach (var kvp in series) {
                if (kvp.Value?.Data == null || kvp.Key != kvp.Value.Name) {
                    throw new ArgumentException($"The series under the key {kvp.Key} is missing, has no data or has another name.", nameof(series));
                }
            }
        }
    }
}

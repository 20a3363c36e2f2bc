/*
 * Reads the project's shoebox weights from a JSON array file among the context's auxiliary files,
 * using Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Umi.Energy.ShoeboxWeights;
using Umi.RhinoServices.Context;

namespace Umi.Energy.Extensions {
    internal static class UmiContextExtensions {
        public static IEnumerable<ShoeboxWeight> ShoeboxWeights(this UmiContext context) {
            string filePath = context.AuxiliaryFiles.GetFullPath("shoebox-weights.json");

            // A missing file gives an empty array rather than an error.
            if (!File.Exists(filePath)) return new ShoeboxWeight[0];

            using (StreamReader file = new StreamReader(filePath))
            using (JsonTextReader jsonReader = new JsonTextReader(file)) {
                var jsonSerializer = new JsonSerializer();

                var shoeboxWeights = jsonSerializer.Deserialize<ShoeboxWeight[]>(jsonReader);

                // A JSON null deserializes to null, so it is swapped for an empty sequence and
                // callers never get null back.
                return shoeboxWeights ?? Enumerable.Empty<ShoeboxWeight>();
            }
        }
    }
}

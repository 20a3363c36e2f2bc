/*
 * Splits a collection into lazily yielded lists of near-equal size, none larger than the given
 * maximum. It first finds the fewest chunks that fit, then spreads the items across that many
 * chunks.
 */
using System.Collections.Generic;
using System.Linq;

namespace Umi.Energy.Extensions {
    internal static class CollectionExtensions {
        public static IEnumerable<List<T>> ChunkBalanced<T>(this ICollection<T> input, int maxChunkSize) {
            // Empty input also lands here and yields a single empty list.
            if (input.Count <= maxChunkSize) {
                yield return input.ToList();
                yield break;
            }

            // Both values are ceilings. With 9 items and a maximum of 4, this gives 3 chunks of 3.
            // With 10 items and a maximum of 4, it gives 3 chunks of size 4, yielding 4, 4 and 2.
            int maxChunks = input.Count % maxChunkSize == 0
                ? input.Count / maxChunkSize
                : input.Count / maxChunkSize + 1;
            int chunkSize = input.Count % maxChunks == 0
                ? input.Count / maxChunks
                : input.Count / maxChunks + 1;

            List<T> chunk = new List<T>();
            int i = 0;

            foreach (T item in input) {
                chunk.Add(item);
                if (++i % chunkSize == 0) {
                    yield return chunk;
                    chunk = new List<T>();
                    i = 0;
                }
            }

            // Any remainder becomes a final, shorter chunk.
            if (chunk.Any()) {
                yield return chunk;
            }
        }
    }
}

/*
 * Splits lists, arbitrary sequences and dictionaries into consecutive chunks of at most chunkSize
 * elements in source order, with the last chunk holding any remainder. All three are lazy
 * iterators, so nothing runs until the result is first enumerated, not even the chunkSize check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// General class for splitting different collections into chunk sizes
    /// </summary>
    public static class Splitter
    {
        /// <summary>
        /// Mutate the data collection to rows with max length of size.
        /// </summary>
        public static IEnumerable<IList<T>> Split<T>(List<T> list, int chunkSize) 
        {
            if (chunkSize <= 0)
            {
                throw new ArgumentException("Invalid chunk size. Must be > 0", "chunkSize");
            }
            if (list.Count == 0)
            {
                yield break;
            }

            int index = 0;
            // Full chunks are emitted while a whole chunk still fits. For 10 items and chunkSize 4
            // this yields slices at 0 and 4, and then the remainder block yields the last 2.
            while (index + chunkSize <= list.Count)
            {
                yield return list.Slice(index, chunkSize);
                index += chunkSize;
            }
            if (index != list.Count)
            {
                yield return list.Slice(index, list.Count - index);
            }
        }

        public static IEnumerable<IList<T>> Split<T>(IEnumerable<T> list, int chunkSize)
        {
            if (chunkSize <= 0)
            {
                throw new ArgumentException("Invalid chunk size. Must be > 0", "chunkSize");
            }

            int i = 0;
            var buffer = new List<T>();
            foreach(var item in list)
            {
                buffer.Add(item);
                if (++i >= chunkSize)
                {
                    // A fresh buffer is started after each yield, so chunks already handed out are
                    // not changed by later items.
                    yield return buffer;
                    buffer = new List<T>();
                    i = 0;
                }
            }

            // Remainder
            if (buffer.Count > 0)
                yield return buffer;
        }

        public static IEnumerable<IDictionary<T, U>> Split<T, U>(IDictionary<T, U> dictionary, int chunkSize)
        {
            if (chunkSize <= 0)
            {
                throw new ArgumentException("Invalid chunk size. Must be > 0", nameof(chunkSize));
            }

            if (dictionary.Count == 0)
            {
                yield break;
            }

            if (dictionary.Count <= chunkSize)
            {
                // When the dictionary fits in one chunk, the input instance itself is returned.
                yield return dictionary;
                yield break;
            }

            var currCount = 0;
            var maxCount = dictionary.Count;
            while (currCount < maxCount)
            {
                // Each chunk enumerates the dictionary again from the start and skips currCount
                // pairs, so this relies on the enumeration order staying fixed. Each chunk is a
                // new Dictionary that uses the default key comparer.
                yield return dictionary.Skip(currCount).Take(chunkSize).ToDictionary(kv => kv.Key, kv => kv.Value);
                currCount += chunkSize;
            }
        }
    }
}

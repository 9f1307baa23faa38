/*
 * Copies single objects, arrays, lists, dictionaries and hash sets. Each element that implements
 * ICloneable gets its own Clone called once, and every other element, null included, is carried
 * over as it stands. A null container gives null back. How deep the copy goes depends on each
 * element's Clone.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class CloneHelper
    {
        /// <summary>
        /// A null input gives default(T). The Clone result is cast back to T, which throws
        /// InvalidCastException if Clone returns another type.
        /// </summary>
        public static T Clone<T>(T input) where T : ICloneable
        {
            if(input == null) return default(T);

            return (T)input.Clone();
        }
        
        public static T[] Clone<T>(T[] input)
        {
            if(input == null) return null;

            T[] output = new T[input.Length];

            for(int i=0; i < input.Length; i++)
                output[i] = input[i] is ICloneable ? (T)((ICloneable)input[i]).Clone() : input[i];

            return output;
        }

        public static List<T> Clone<T>(List<T> input)
        {
            if (input == null) return null;

            List<T> output = new List<T>(input.Count);

            for(int i=0; i < input.Count; i++)
                output.Add(input[i] is ICloneable ? (T)((ICloneable)input[i]).Clone() : input[i]);

            return output;
        }

        public static Dictionary<T, U> Clone<T,U>(Dictionary<T, U> input)
        {
            if (input == null) return null;

            // The source comparer is kept, so lookups behave as in the original. Keys are stored
            // through the indexer, so keys that clone to equal values leave one entry instead of
            // throwing.
            Dictionary<T, U> output = new Dictionary<T, U>(input.Count, input.Comparer);

            foreach (var pair in input)
            {
                T key = pair.Key is ICloneable ? (T)((ICloneable)pair.Key).Clone() : pair.Key;
                U val = pair.Value is ICloneable ? (U)((ICloneable)pair.Value).Clone() : pair.Value;

                output[key] = val;
            }

            return output;
        }

        public static HashSet<T> Clone<T>(HashSet<T> input)
        {
            if (input == null) return null;

            // Clones that compare equal under the kept comparer collapse into one element, so the
            // copy can be smaller than the input.
            HashSet<T> output = new HashSet<T>(input.Comparer);

            foreach (T v in input)
            {
                T val = v is ICloneable ? (T)((ICloneable)v).Clone() : v;
                output.Add(val);
            }

            return output;
        }
    }
}

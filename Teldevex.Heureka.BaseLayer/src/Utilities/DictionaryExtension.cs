/*
 * Finds in one pass the key whose value, or whose projection through func, is highest or lowest.
 * Only a strictly better value replaces the current pick, so among equals the first pair met wins.
 * An empty collection gives default(TKey); CsvReader relies on this, receiving '\0' and falling
 * back to ';'.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class DictionaryExtension
    {
        public static TKey GetKeyWithHighestValue<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, Func<KeyValuePair<TKey, TValue>, TValue> func= null) where TValue: IComparable<TValue>
        {
            var current = default(KeyValuePair<TKey, TValue>);
            var maxVal = default(TValue);
            // fst makes the first pair the starting candidate, so default(TValue) never competes
            // with real values.
            bool fst = true;
        
            foreach(var val in collection)
            {
                TValue funcVal= (func == null ? val.Value : func(val));
                if(fst || funcVal.CompareTo(maxVal) > 0)
                {
                    fst = false;
                    current = val;
                    maxVal = funcVal;
                }
            }

            return current.Key;
        }

        public static TKey GetKeyWithLowestValue<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, Func<KeyValuePair<TKey, TValue>, TValue> func= null) where TValue: IComparable<TValue>
        {
            var current = default(KeyValuePair<TKey, TValue>);
            var minVal = default(TValue);
            // Same first-pair start as above, so a default of zero cannot win against all-positive
            // values.
            bool fst = true;

            foreach (var val in collection)
            {
                TValue funcVal= (func == null ? val.Value : func(val));
                if(fst || funcVal.CompareTo(minVal) < 0)
                {
                    fst = false;
                    current = val;
                    minVal = funcVal;
                }
            }

            return current.Key;
        }
    }
}

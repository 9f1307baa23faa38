/*
 * Dictionary helpers. One pair finds, in a single pass, the key whose value (or a value derived
 * from the pair) is highest or lowest. The other pair does get-or-insert lookups that touch the
 * hash table only once, through CollectionsMarshal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
    public static class DictionaryExtension
    {
        /// <summary>
        /// Get the key contianing the highest value in a dictionary
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="collection"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static TKey GetKeyWithHighestValue<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection,
                                                                Func<KeyValuePair<TKey, TValue>, TValue>? func = null)
            where TValue : IComparable<TValue>
        {
            var max = default(KeyValuePair<TKey, TValue>);
            var maxvalue = default(TValue);
            var first = true;

            foreach (var item in collection)
            {
                // When func is given, it supplies the value to compare, computed from the whole
                // key and value pair.
                var value = func is null ? item.Value : func(item);
                // The first pair is always taken, and only a strictly greater value replaces it,
                // so ties keep the earliest key in enumeration order. For example, {a:3, b:5, c:5}
                // gives b. An empty collection gives default(TKey).
                if (first || value.CompareTo(maxvalue) > 0)
                {
                    first = false;
                    max = item;
                    maxvalue = value;
                }
            }
            return max.Key;
        }

        /// <summary>
        /// Get the key contianing the lowest value in a dictionary
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="collection"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static TKey GetKeyWithLowestValue<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection,
                                                               Func<KeyValuePair<TKey, TValue>, TValue>? func = null)
            where TValue : IComparable<TValue>
        {
            var min = default(KeyValuePair<TKey, TValue>);
            var minValue = default(TValue);
            var first = true;

            foreach (var item in collection)
            {
                var value = func is null ? item.Value : func(item);
                // Mirrors the highest-value search with a strict less-than. For example, {a:3,
                // b:1, c:1} gives b, and an empty collection gives default(TKey).
                if (first || value.CompareTo(minValue) < 0)
                {
                    first = false;
                    min = item;
                    minValue = value;
                }
            }
            return min.Key;
        }

        /// <summary>
        /// Tries to get the value at the location of <paramref name="key"/>,
        /// if none exists, insert and return a new value.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
            where TValue: new()
        {
            // GetValueRefOrAddDefault inserts default(TValue) when the key is missing and returns
            // a reference into the dictionary's storage. One hash lookup therefore serves both the
            // check and the insert.
            ref TValue value = ref CollectionsMarshal.GetValueRefOrAddDefault(dictionary, key, out var exists);
            if (exists) 
            {
                return value;
            } else
            {
                // Assigning through the ref stores the new value in the dictionary and also
                // returns it.
                return value = new();
            }
        }


        /// <summary>
        /// Tries to get the value at the location of <paramref name="key"/>,
        /// if none exists, insert and return a new value from the <paramref name="valueFactory"/>.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, Func<TValue> valueFactory)
        {
            ref TValue value = ref CollectionsMarshal.GetValueRefOrAddDefault(dictionary, key, out var exists);
            if (exists)
            {
                return value;
            }
            else
            {
                // The key is already present with default(TValue) while valueFactory runs. If the
                // factory throws, that default entry remains. The factory must not add to or
                // remove from this dictionary, since that would leave the ref pointing at stale
                // storage.
                return value = valueFactory();
            }
        }
    }
}

using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class IListExtension
    {
        /// <summary>
        /// Adds items one by one through ICollection.Add, in the order the source yields them.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> list, IEnumerable<T> collection)
        {
            foreach (T item in collection)
                list.Add(item);
        }

        /// <summary>
        /// Find minimum value in a collection. Works even if there are null values in the collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="list"></param>
        /// <param name="valueFunc"></param>
        /// <returns></returns>
        public static U? MinOrDefault<T, U>(this IList<T> list, Func<T, U?> valueFunc)
            where U : struct, IComparable
        {
            // Stays null when the list is empty or every value is null, so null means no value was
            // found.
            U? mininumValue = null;
            foreach (var item in list)
            {
                var val = valueFunc(item);
                if (val.HasValue)
                {
                    // Keeps the earlier item on ties, since an equal value is skipped.
                    if (mininumValue.HasValue && val.Value.CompareTo(mininumValue.Value) >= 0)
                        continue;

                    mininumValue = val;
                }
            }

            return mininumValue;
        }

        /// <summary>
        /// Find maximum value in a collection. Works even if there are null values in the collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="list"></param>
        /// <param name="valueFunc"></param>
        /// <returns></returns>
        public static U? MaxOrDefault<T, U>(this IList<T> list, Func<T, U?> valueFunc)
            where U : struct, IComparable
        {
            U? maximumValue = null;
            foreach (var item in list)
            {
                var val = valueFunc(item);
                if (val.HasValue)
                {
                    // As in MinOrDefault, an equal value is skipped, so the first maximum is kept.
                    if (maximumValue.HasValue && val.Value.CompareTo(maximumValue.Value) <= 0)
                        continue;

                    maximumValue = val;
                }
            }

            return maximumValue;
        }


        /// <summary>
        /// Shuffle a collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="random"></param>
        /// <returns></returns>
        public static IList<T> Shuffle<T>(this IList<T> list, Random random = null)
        {
            // A Random made on each call is seeded from the clock, so calls close together can
            // give the same order; pass one Random to avoid that.
            if (random == null)
                random = new Random();

            // Builds a new list and leaves the input list unchanged.
            List<T> ret = new List<T>(list.Count);
            List<T> tmpList = new List<T>(list);
            while (tmpList.Count > 0)
            {
                // The upper bound of Next is exclusive, so each remaining item is equally likely
                // to be picked.
                int index = random.Next(0, tmpList.Count);
                ret.Add(tmpList[index]);
                tmpList.RemoveAt(index);
            }

            return ret;
        }

        /// <summary>
        /// The remove all function does not exist on IList. This extension method removes
        /// every item that matches the predicate and returns the number of removed items.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
        {
            int removed = 0;
            // Walking backwards keeps the indexes still to be checked valid after RemoveAt.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (match(list[i]))
                {
                    removed++;
                    list.RemoveAt(i);
                }
            }
            return removed;
        }
    }
}

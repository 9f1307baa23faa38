/*
 * Builds ordered arrangements of a list's items. GetPermutationsAllItems returns only those that
 * use every item, and GetPermutations returns those of every length from the full count down to
 * one, followed by one empty array. Both copy the input with ToList before handing it to the
 * recursive swap generator, so the caller's list is never reordered, and equal items yield
 * repeated arrangements.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class PermutationHelper
    {
        public static T[][] GetPermutationsAllItems<T>(IList<T> items)
        {
            var allResults = new List<T[]>();
            if (items.Count > 0)
            {
                var permutationList = getPermutations(items.ToList(), items.Count);
                foreach (IList<T> permutation in permutationList)
                {
                    allResults.Add(permutation.ToArray());
                }
            }
            return allResults.ToArray();
        }

        public static T[][] GetPermutations<T>(IList<T> items)
        {
            var allResults = new List<T[]>();
            for (int n = items.Count; n > 0; n--)
            {
                var permutationList = getPermutations(items.ToList(), n);
                foreach (IList<T> permutation in permutationList)
                {
                    allResults.Add(permutation.ToArray());
                }
            }
            // Added even for an empty input, which therefore gives a one-element result.
            allResults.Add(new T[0]);
            return allResults.ToArray();
        }

        private static IEnumerable<IList<T>> getPermutations<T>(IList<T> list, int n, int startPos = 0)
        {
            for (int i = startPos; i < list.Count; i++)
            {
                if (n > 1)
                {
                    // Puts item i at startPos, recurses on the tail, and swaps back afterwards so
                    // the next i sees the original order; for [a,b] this yields ab, then ba.
                    swap(list, startPos, i);
                    foreach (IList<T> permutation in getPermutations(list, n - 1, startPos+1))
                    {
                        // A fresh list for each result keeps yielded arrangements unchanged by
                        // later swaps.
                        var retList = new List<T> { list[startPos] };
                        retList.AddRange(permutation);
                        yield return retList;
                    }
                    swap(list, startPos, i);
                }
                else
                {
                    yield return new List<T> { list[i] };
                }
            }
        }

        internal static void swap<T>(IList<T> l, int index1, int index2)
        {
            if (index1 != index2)
            {
                var tmp = l[index1];
                l[index1] = l[index2];
                l[index2] = tmp;
            }
        }
    }
}

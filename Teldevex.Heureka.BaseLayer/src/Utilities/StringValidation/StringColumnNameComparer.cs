/*
 * Compares column names ordinally and case-insensitively while ignoring underscores, so FOREST_ID,
 * forestid and Forest_Id are all equal.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation
{
    public class StringColumnNameComparer : IComparer<string>, IEqualityComparer<string>
    {
        private static readonly StringComparer StringComparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Compare without underscore 
        /// </summary>
        public int Compare(string? x, string? y)
        {
            x = x?.Replace("_", string.Empty);
            y = y?.Replace("_", string.Empty);
            // A null name stays null and sorts before any other name.
            return StringComparer.Compare(x, y);
        }

        /// <summary>
        /// Equal without underscore 
        /// </summary>
        public bool Equals(string? x, string? y)
        {
            x = x?.Replace("_", string.Empty);
            y = y?.Replace("_", string.Empty);
            return StringComparer.Equals(x, y);
        }

        /// <summary>
        /// Hash without underscore 
        /// </summary>
        public int GetHashCode(string obj)
        {
            // The hash strips underscores the same way Equals does. This keeps equal names in the
            // same bucket when the comparer is used by a dictionary or hash set.
            return StringComparer.GetHashCode(obj?.Replace("_", string.Empty)!);
        }
    }
}

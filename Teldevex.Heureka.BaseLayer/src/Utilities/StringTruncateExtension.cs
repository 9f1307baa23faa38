/*
 * Shortens a string either to at most maxLength characters or to the text before the first
 * culture-compared occurrence of a pattern, returning the whole string when the pattern is absent.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class StringTruncateExtension
    {
        public static string Truncate(this string str, int maxLength)
        {
            return str.Substring(0, Math.Min(str.Length, maxLength));
        }

        public static string Truncate(this string str, string patternToTruncFrom)
        {
            var position = str.IndexOf(patternToTruncFrom, StringComparison.InvariantCulture);
            return position > -1 ? str.Substring(0, position) : str;
        }
    }
}

using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class StringSplitExtension
    {
        /// <summary>
        /// Each piece keeps its trailing token, and text after the last token comes last; "a,b,c"
        /// on "," gives "a,", "b," and "c".
        /// </summary>
        public static IEnumerable<string> Split(this string str, string token)
        {
            var start = 0;
            var pos = 0;
            while ((pos = str.IndexOf(token, pos)) > -1)
            {
                // The search resumes after the token, so an empty token would never advance.
                pos += token.Length;
                yield return str.Substring(start, pos - start);
                start = pos;
            }

            if (start < str.Length)
                yield return str.Substring(start);
        }

        public static IEnumerable<string> SplitRegex(this string str, string token)
        {
            Regex rx = new Regex(token);
            // The token is a regular expression, so special characters must be escaped to split on
            // literal text.
            return rx.Split(str);
        }

        /// <summary>
        /// Split a string up into the biggest substrings (to a minimum length) that end with <paramref name="delimiter"/>   
        /// </summary>
        /// <param name="str"></param>
        /// <param name="length"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        public static IEnumerable<string> SplitAtLength(this string str, int length, string delimiter = " ")
        {
            int previousSpace = 0;
            int lastpos = 0;
            int lastSpace = 0;

            while (lastSpace < str.Length)
            {
                //Find spaces
                while (lastSpace < (length + lastpos) && lastSpace != -1)
                {
                    previousSpace = lastSpace;
                    lastSpace = str.IndexOf(delimiter, lastSpace + 1, System.StringComparison.Ordinal);
                }

                // If theres no space at all set lastspace to end of string
                if (lastSpace == -1)
                {
                    lastSpace = str.Length;
                }

                // Find lastspace that matches wanted length        
                if (previousSpace > lastpos && System.Math.Abs((length + lastpos) - previousSpace) < System.Math.Abs((length + lastpos) - lastSpace))
                {
                    lastSpace = previousSpace;
                }

                yield return str.Substring(lastpos, lastSpace - lastpos);
                // Skips one character past the cut, which assumes a one-character delimiter.
                lastpos = ++lastSpace;
            }
        }
    }
}

/*
 * Produces a name that is absent from a list by adding or bumping a trailing number. An existing
 * trailing number is stripped and used as the starting point. In parenthesis mode that number must
 * sit in trailing parentheses. Numbered candidates are then tried in increasing order until none
 * matches a trimmed list entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Useful functionality for generating unique names
    /// </summary>
    public static class UniqueNameHelper
    {
        /// <summary>
        /// Take the list and the name and try to find an unique name by adding increasing numbers 
        /// at the end of the name.
        /// </summary>
        /// <param name="baseName">the name that should be unique</param>
        /// <param name="nameList">the list of names to search in</param>
        /// <param name="ignoreCase">indicates if the case should be ignored or not</param>
        /// <param name="numberInParenthesis"> should the number be added in () or not</param>
        /// <param name="formatFunc">custom declaration on how to format new generated name</param>
        /// <returns>new uniqu name</returns>
        public static string FindUniqueName(string baseName,
                                            ICollection<string> nameList,
                                            bool ignoreCase = true,
                                            bool numberInParenthesis = false,
                                            Func<string, int, string>? formatFunc = null)
        {
            int numberCount = 0;

            // Remove any leading and trailing whitespace, before we check if the original name ends in a number
            baseName = baseName.Trim();

            int pos = baseName.Length;
            bool previousNameEndsInNumber = false;

            // Plain suffixes of a non-empty name are always scanned. In parenthesis mode the scan runs only when the
            // name ends with ')', and pos first steps past that character.
            if (pos > 0 && (!numberInParenthesis || baseName[pos - 1] == ')'))
            {
                // Find any number in the end of the name and expand this into the return number
                if (numberInParenthesis)
                {
                    pos--;
                }

                do
                {
                    if (baseName[pos - 1] < '0' || baseName[pos - 1] > '9')
                    {
                        break;
                    }

                    previousNameEndsInNumber = true;
                    numberCount++;
                    pos--;
                }
                while (pos > 0);

                // In parenthesis mode the digits must directly follow '('. Otherwise the name
                // counts as having no number.
                if (numberInParenthesis && baseName[pos - 1] != '(')
                {
                    previousNameEndsInNumber = false;
                }
            }

            string currentName = baseName;
            if (previousNameEndsInNumber && int.TryParse(baseName.Substring(pos, numberCount), out int startNumber))
            {
                // Name ends in a number - remove the number and increase it before each search for a unique name
                baseName = baseName.Substring(0, (pos - (numberInParenthesis ? 1 : 0))).Trim();
            }
            else
            {
                startNumber = 1;
            }

            // The trimmed original name is tried first, unchanged. For example, "Report" with
            // "Report" and "Report 2" taken starts at 1, tries "Report 2" and returns "Report 3".
            while (nameList.Any(s => s.Trim().Equals(currentName, ignoreCase
                ? StringComparison.OrdinalIgnoreCase
                : StringComparison.Ordinal)))
            {
                // formatFunc receives the stripped base name and the incremented number. Without
                // it, the candidate takes the form "base n" or "base (n)".
                currentName = formatFunc?.Invoke(baseName, ++startNumber) ?? $"{baseName}{(numberInParenthesis ? $" ({++startNumber})" : $" {++startNumber}")}";

            }
            return currentName;
        }
    }
}

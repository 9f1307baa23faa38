using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class UniqueNameHelper
    {
        /// <summary>
        /// Suggests a unique name from the inputed base name based on values in nameList
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="nameList"></param>
        /// <param name="ignoreCase"></param>
        /// <param name="numberInParenthesis"></param>
        /// <param name="formatFunc">Use if the basename needs to be manipulated further before levels get added</param>
        /// <returns></returns>
        public static string FindUniqueName(string baseName, ICollection<string> nameList, bool ignoreCase = true, bool numberInParenthesis = false, Func<string, int, string> formatFunc = null)
        {
            // An empty or blank base name is not inspected for a number.
            baseName = baseName.Trim();

            //Find any possible number at end of the basename      
            int i;
            int numDigits = 0;
            var currCharNumber = baseName.Length;
            bool hasNumber = false;
            // With parentheses mode on, only a name ending in ")" is inspected for a number.
            if (currCharNumber > 0 && (!numberInParenthesis || baseName[currCharNumber - 1] == ')'))
            {

                if (numberInParenthesis) currCharNumber--;
                do
                {
                    if (baseName[currCharNumber - 1] < '0' || baseName[currCharNumber - 1] > '9')
                    {
                        break;
                    }
                    hasNumber = true;
                    numDigits++;
                    currCharNumber--;

                } while (currCharNumber > 0);

                // In parentheses mode the digits must follow "(", else the name is treated as
                // having no number.
                if (numberInParenthesis && baseName[currCharNumber - 1] != '(')
                {
                    hasNumber = false;
                }
            }
            var returnName = baseName;
            // Digit runs too long for an int fail to parse and are kept as part of the name.
            if (hasNumber && int.TryParse(baseName.Substring(currCharNumber, numDigits), out i))
            {
                // Removes the number (and the opening parenthesis) so new numbers replace it
                // instead of being appended.
                baseName = baseName.Substring(0, currCharNumber - (numberInParenthesis ? 1 : 0)).Trim();
            }
            else
            {
                i = 1;
            }

            // increment until name is unique
            while (nameList.Any(s => s.Trim().Equals(returnName, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture)))
            {
                // formatFunc receives the pre-incremented number; when it returns null, the
                // fallback increments again, so numbers jump by two.
                returnName = formatFunc != null ? formatFunc(baseName, ++i) : null;
                if (returnName == null) returnName = baseName + (numberInParenthesis ? " (" + (++i) + ")" : " " + (++i));
            }
            return returnName;
        }
    }
}

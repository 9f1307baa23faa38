/*
 * Ranks the characters of a line that could separate fields by how often they occur, and picks one
 * as a delimiter. The file variants read only the first line, as Latin-1. GetCommonChar keeps ';'
 * when it tops the ranking or nothing counts, takes a lone candidate directly, and otherwise lets
 * the user choose in a dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class CommonCharHelper
    {
        public static Tuple<char, int>[] FindMostCommonChars(string filePath)
        {
            using (StreamReader reader = new StreamReader(filePath, Encoding.GetEncoding("iso-8859-1")))
            {
                // An empty file becomes an empty string and so an empty ranking.
                return FindMostCommonCharsInString(reader.ReadLine() ?? string.Empty);
            }
        }

        public static char GetCommonChar(string filePath)
        {
            char delimiter = ';';

            var commonChars = FindMostCommonChars(filePath);
            if (commonChars.Length > 0 && commonChars[0].Item1 != delimiter)
            {
                if(commonChars.Length == 1)
                    delimiter = commonChars[0].Item1;
                else
                {
                    using (DelimiterDialog delimiterDialog = new DelimiterDialog(commonChars.Select(t => t.Item1).ToArray()))
                    {
                        // Any dialog result other than OK keeps ';'.
                        if (delimiterDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            delimiter = delimiterDialog.SelectedDelimiter;
                    }
                }
            }
                

            return delimiter;
        }

        /// <summary>
        /// Skips control characters, space, quotes, dots, digits and the range 'A'..'z', which also
        /// covers [ \ ] ^ _ and the backtick, and counts everything else. For 'a;b;c,d' the result
        /// is (';', 2), (',', 1).
        /// </summary>
        public static Tuple<char, int>[] FindMostCommonCharsInString(string str)
        {
            var charDict = new Dictionary<char, int>();

            foreach(var c in str)
            {
                if(c < 33)                  continue;
                if(c == '"')                continue;
                if(c == '.')                continue;
                if(c >= '0' && c <= '9')    continue;
                if(c >= 'A' && c <= 'z')    continue;

                if (!charDict.ContainsKey(c))
                {
                    charDict[c] = 1;
                    continue;
                }

                charDict[c]++;
            }

            Tuple<char, int>[] chars = charDict.Select(k => new Tuple<char, int>(k.Key, k.Value)).ToArray();

            // Sorts by descending count. Array.Sort is not stable, so the order among equal counts
            // is not fixed.
            Array.Sort(chars, (tuple, tuple1) => tuple1.Item2 - tuple.Item2);

            return chars;
        }

        /// <summary>
        /// An empty ranking falls back to ';'.
        /// </summary>
        public static char GetCommonCharInString(string str)
        {
            Tuple<char, int>[] commonChars = FindMostCommonCharsInString(str);

            if (commonChars.Length > 0)
                return commonChars[0].Item1;

            return ';';
        }
    }
}

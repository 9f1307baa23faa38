using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities;

/// <summary>
/// Helper utility methods for finding common characters in a file or string
/// </summary>
public static class CommonCharHelper
{
    /// <summary>
    /// Find the most common characters.
    /// </summary>
    /// <param name="filePath">File path</param>
    /// <returns>Empty array if file is empty.</returns>
    public static Tuple<char, int>[] FindMostCommonChars(string filePath)
    {
        using (var reader = new StreamReader(filePath, Encoding.GetEncoding("iso-8859-1")))
        {
            var str = reader.ReadLine();
            if (str == null)
                return new Tuple<char, int>[0];
            return FindMostCommonCharsInString(str);
        }
    }

    /// <summary>
    /// Get the default delim char in a file. Shows a dialog if doubt.
    /// </summary>
    /// <param name="filePath">File path</param>
    /// <returns>';' if it can't find anything</returns>
    public static char GetCommonChar(string filePath)
    {
        var delim = ';';
        var commonChars = FindMostCommonChars(filePath);
        if (commonChars.Length == 0 || commonChars[0].Item1 == delim)
            return delim;

        if (commonChars.Length == 1)
        {
            delim = commonChars[0].Item1;
        }
        else
        {
            using var dlg = new DelimiterDialog(commonChars.Select(t => t.Item1).ToArray());
            if (dlg.ShowDialog() == DialogResult.OK)
                delim = dlg.SelectedDelimiter;
        }
        return delim;
    }

    /// <summary>
    /// Get the most common chars of a string..
    /// </summary>
    /// <param name="str">String</param>
    /// <returns>Array of the chars and count sorted descending</returns>
    public static Tuple<char, int>[] FindMostCommonCharsInString(string str)
    {
        var dict = new Dictionary<char, int>();
        foreach (var ch in str)
        {
            if (ch < '!' || ch == '\"' || ch == '.')
                continue;

            if (ch >= '0' && ch <= '9')
                continue;

            if (ch >= 'A' && ch <= 'z')
                    continue;
            if (!dict.ContainsKey(ch))
                dict[ch] = 1;
            else
                dict[ch]++;
        }
        var retArray = dict.Select(k => new Tuple<char, int>(k.Key, k.Value)).ToArray();
        Array.Sort(retArray, (tuple, tuple1) => tuple1.Item2 - tuple.Item2);
        return retArray;
    }

    /// <summary>
    /// Get the most common char in a string. 
    /// </summary>
    /// <param name="str">String</param>
    /// <returns>';' is default char</returns>
    public static char GetCommonCharInString(string str)
    {
        var chars = FindMostCommonCharsInString(str);
        if (chars.Length != 0)
            return chars[0].Item1;
        return ';';
    }
}

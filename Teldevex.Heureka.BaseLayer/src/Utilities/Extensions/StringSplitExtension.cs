/*
 * String splitting helpers: split on a literal token, split on a regular expression, and wrap text
 * into lines near a target length at delimiter positions.
 */
using System.Text.RegularExpressions;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class StringSplitExtension
{
/// <summary>
/// Each piece keeps the token at its end, so "a,b," with "," yields "a," and then "b,"; text after
/// the last token comes as a last piece, so "a,b" yields "a," and then "b".
/// </summary>
public static IEnumerable<string> Split(this string str, string token)
{
int previousPos = 0, pos = 0;

while ((pos = str.IndexOf(token, pos)) > -1)
{
pos += token.Length;
yield return str.Substring(previousPos, pos - previousPos);
previousPos = pos;
}

if (previousPos < str.Length)
yield return str.Substring(previousPos);
}

public static IEnumerable<string> SplitRegex(this string str, string token)
{
var regex = new Regex(token);
return regex.Split(str);
}

/// <summary>
/// Each line breaks at whichever delimiter lies closest to lineStart + length, and a tie goes to
/// the later one. The delimiter is dropped. For example, "aaa bbb ccc" with length 5 yields "aaa
/// bbb" and then "ccc".
/// </summary>
public static IEnumerable<string> SplitAtLength(this string str, int length, string delimiter = " ")
{
int previousSpace = 0;
int lastPos = 0;
int lastSpace = 0;

while (lastSpace < str.Length)
{
while (lastSpace < length + lastPos && lastSpace != -1)
{
previousSpace = lastSpace;
lastSpace = str.IndexOf(delimiter, lastSpace + 1, StringComparison.Ordinal);
}

if (lastSpace == -1)
lastSpace = str.Length;

if (previousSpace > lastPos && Math.Abs(length + lastPos - previousSpace) < Math.Abs(length + lastPos - lastSpace))
{
lastSpace = previousSpace;
}

var nextLine = str.Substring(lastPos, lastSpace - lastPos);

yield return nextLine;
lastSpace++;
lastPos = lastSpace;
}
}
}
}

/*
 * Shortens strings, either to a maximum length or to the text before the first match of a pattern,
 * searched culture-invariantly; a string with no match is returned whole.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class StringTruncateExtension
{
public static string Truncate(this string str, int maxLength)
{
return str.Substring(0, Math.Min(str.Length, maxLength));
}

public static string Truncate(this string str, string patternToTruncFrom)
{
var index = str.IndexOf(patternToTruncFrom, StringComparison.InvariantCulture);

return index > -1 ? str.Substring(0, index) : str;
}
}
}

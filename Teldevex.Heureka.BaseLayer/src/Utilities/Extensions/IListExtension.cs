/*
 * Helpers for IList<T>: the min or max of a projected nullable value, a shuffled copy, removal by
 * predicate, and bounds-checked indexing.
 */
using System.Diagnostics.CodeAnalysis;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class IListExtension
{
/// <summary>
/// Elements whose projection is null are ignored. On ties the first value found is kept, and a list
/// with no non-null projection returns null.
/// </summary>
public static U? MinOrDefault<T, U>(this IList<T> list, Func<T, U?> valueFunc) where U : struct, IComparable
{
U? value = null;

foreach (var x in list)
{
var testValue = valueFunc(x);
if (testValue == null)
continue;

if (value != null && testValue.Value.CompareTo(value.Value) >= 0)
continue;

value = testValue;
}

return value;
}

public static U? MaxOrDefault<T, U>(this IList<T> list, Func<T, U?> valueFunc) where U : struct, IComparable
{
U? value = null;

foreach (var x in list)
{
var testValue = valueFunc(x);
if (testValue == null)
continue;

if (value != null && testValue.Value.CompareTo(value.Value) <= 0)
continue;

value = testValue;
}

return value;
}

/// <summary>
/// Builds a new list by repeatedly drawing a random remaining element, so the input list is left
/// unchanged. Passing a seeded Random makes the order repeatable.
/// </summary>
public static IList<T> Shuffle<T>(this IList<T> list, Random? random = null)
{
random ??= new Random();

var shuffled = new List<T>(list.Count);
var toShuffle = new List<T>(list);
while (toShuffle.Count > 0)
{
var index = random.Next(0, toShuffle.Count);
shuffled.Add(toShuffle[index]);
toShuffle.RemoveAt(index);
}

return shuffled;
}

public static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
{
var count = 0;
// Walks backwards so each RemoveAt shifts only elements that have already been checked. Returns
// how many elements were removed.
for (var i = list.Count - 1; i >= 0; i--)
if (match(list[i]))
{
count++;
list.RemoveAt(i);
}
return count;
}

public static bool TryGetIndex<T>(this IList<T> list, int index, [NotNullWhen(true)] out T? value)
{
value = default;
// Any index outside 0 to Count-1, including negative ones, returns false with value left at
// default.
if (index < 0 || index >= list.Count)
return false;

value = list[index]!;
return true;
}
}
}

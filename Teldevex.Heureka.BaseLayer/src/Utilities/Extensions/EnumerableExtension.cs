/*
 * Extension methods that walk a sequence once to find its smallest and largest elements. When
 * nothing qualifies they return nulls, a caller default or default(T). The file also has a guard
 * that turns a null sequence into an empty one, and a Select overload that passes each element
 * together with a computed intermediate value to the result selector.
 */
using System.Runtime.CompilerServices;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class EnumerableExtension
{
public static IEnumerable<T> DefaultToEmpty<T>(this IEnumerable<T> values)
{
return values ?? [];
}

/// <summary>
/// Seeds both bounds with the first element and then compares each later element once. For example,
/// {3, 1, 5} gives (1, 5), and an empty sequence gives (null, null).
/// </summary>
public static (T? min, T? max) GetMinMax<T>(this IEnumerable<T> values) where T : struct, IComparable<T>
{
using var enumerator = values.GetEnumerator();

if (!enumerator.MoveNext())
return (null, null);

var min = enumerator.Current;
var max = enumerator.Current;

while (enumerator.MoveNext())
{
var current = enumerator.Current;
// The else-if is enough because min never exceeds max, so a value below min cannot also be above
// max.
if (current.CompareTo(min) < 0)
min = current;
else if (current.CompareTo(max) > 0)
max = current;
}

return (min, max);
}

/// <summary>
/// Null elements are skipped, and a null first element leaves the bounds unset until a real value
/// arrives. For example, {null, 4, null, 2} gives (2, 4), and an all-null sequence gives (null,
/// null).
/// </summary>
public static (T? min, T? max) GetMinMax<T>(this IEnumerable<T?> values) where T : struct, IComparable<T>
{
using var enumerator = values.GetEnumerator();
if (!enumerator.MoveNext())
return (default, default);

T? min = enumerator.Current;
T? max = enumerator.Current;

while (enumerator.MoveNext())
{
var current = enumerator.Current;

if (!current.HasValue)
continue;
var value = current.GetValueOrDefault();
if (!min.HasValue || value.CompareTo(min.Value) < 0)
min = value;
if (!max.HasValue || value.CompareTo(max.Value) > 0)
max = value;
}

return (min, max);
}

/// <summary>
/// Works like the nullable overload, but defaultValue replaces each bound that stays unset, whether
/// the sequence is empty or all null.
/// </summary>
public static (T min, T max) GetMinMax<T>(this IEnumerable<T?> values, T defaultValue) where T : struct, IComparable<T>
{
using var enumerator = values.GetEnumerator();
if (!enumerator.MoveNext())
return (defaultValue, defaultValue);

T? min = enumerator.Current;
T? max = enumerator.Current;

while (enumerator.MoveNext())
{
var current = enumerator.Current;

if (!current.HasValue)
continue;
var value = current.GetValueOrDefault();
if (!min.HasValue || value.CompareTo(min.Value) < 0)
min = value;
if (!max.HasValue || value.CompareTo(max.Value) > 0)
max = value;
}

return (min.GetValueOrDefault(defaultValue), max.GetValueOrDefault(defaultValue));
}

/// <summary>
/// The caller's comparer decides the order. An empty sequence returns defaultValue for both bounds.
/// </summary>
public static (T min, T max) GetMinMaxBy<T>(this IEnumerable<T> values, IComparer<T> comparer, T defaultValue = default)
{
using var enumerator = values.GetEnumerator();
if (!enumerator.MoveNext())
return (defaultValue, defaultValue);

var min = enumerator.Current;
var max = enumerator.Current;

while (enumerator.MoveNext())
{
var current = enumerator.Current;
if (comparer.Compare(current, min) < 0)
min = current;
else if (comparer.Compare(current, max) > 0)
max = current;
}

return (min, max);
}

public static IEnumerable<TOut> Select<TIn, TMiddle, TOut>(this IEnumerable<TIn> enumerable,
Func<TIn, TMiddle> selector, Func<TIn, TMiddle, TOut> resultSelector)
{
// selector runs once per element, and its result goes to resultSelector along with the element
// itself.
return enumerable.Select(x => resultSelector(x, selector(x)));
}

/// <summary>
/// Each weight times the factor; a null weight or factor gives null (weights [1, 2] and 10 give
/// [10, 20]).
/// </summary>
public static IList<double?> Scale(this double?[] weights, double? factor)
{
return weights.Select(w => w * factor).ToList();
}
}
}

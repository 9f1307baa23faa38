/*
 * Null and type checks that throw ArgumentNullException named after the caller's argument
 * expression, plus a reflection-based comparison of two sequences. The comparison walks both
 * sequences in step and records each property that differs, by index, as a PropertyDifference.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class ValidationExtensions
{
[return: NotNull]
public static T ValidOrThrow<T>(this T? value, [CallerArgumentExpression("value")] string? propertyName = null)
{
if (value != null)
return value;
throw new ArgumentNullException(propertyName, $"The value was null or missing but is required.");
}

/// <summary>
/// The value of a nullable struct (a Guid?, int? or DateTime? column), or the same exception.
/// </summary>
public static T ValidOrThrow<T>(this T? value, [CallerArgumentExpression("value")] string? propertyName = null) where T : struct
{
if (value.HasValue)
return value.Value;
throw new ArgumentNullException(propertyName, $"The value was null or missing but is required.");
}

/// <summary>
/// Throws the same ArgumentNullException when value is non-null but not a T.
/// </summary>
public static T ValidOrThrow<T>(this object? value, [CallerArgumentExpression("value")] string? propertyName = null)
{
if (value is T good)
return good;
throw new ArgumentNullException(propertyName, $"The value was null or missing but is required.");
}

/// <summary>
/// Compares every public readable instance property except the ignored names, which match
/// case-insensitively. For example, [{X=1},{X=2}] against [{X=1},{X=3}] yields one difference:
/// Index 1, property X, A = 2, B = 3.
/// </summary>
public static List<PropertyDifference> CompareByProperties<T>(this IEnumerable<T> seqA, IEnumerable<T> seqB, params string[]? ignoredProperties)
{
var failures = new List<PropertyDifference>();

var ignored = ignoredProperties != null
? new HashSet<string>(ignoredProperties, StringComparer.OrdinalIgnoreCase)
: new HashSet<string>();

var properties = typeof(T)
.GetProperties(BindingFlags.Public | BindingFlags.Instance)
.Where(p => p.CanRead && !ignored.Contains(p.Name))
.ToList();

using var itA = seqA.GetEnumerator();
using var itB = seqB.GetEnumerator();
var index = 0;

while (true)
{
bool hasA = itA.MoveNext();
bool hasB = itB.MoveNext();

if (!hasA && !hasB) break; // both finished

// When one sequence runs out first, the extra element is recorded under the "(ElementExists)"
// marker and the comparison ends there.
if (hasA != hasB)
{
// length mismatch
failures.Add(new PropertyDifference
{
Index = index,
PropertyName = "(ElementExists)",
ValueA = hasA ? itA.Current : null,
ValueB = hasB ? itB.Current : null
});
break; // stop; can't compare further
}

var a = itA.Current;
var b = itB.Current;

compareObjectProperties(a, b, index, properties, failures);

index++;
}

return failures;
}

/// <summary>
/// Two nulls count as equal. A single null is recorded under the "(Object)" marker, and in that
/// case no property is read.
/// </summary>
private static void compareObjectProperties<T>(T a, T b, int index, List<System.Reflection.PropertyInfo> properties, List<PropertyDifference> failures)
{
if (a == null && b == null)
return;
if (a == null || b == null)
{
failures.Add(new PropertyDifference
{
Index = index,
PropertyName = "(Object)",
ValueA = a,
ValueB = b
});
return;
}

foreach (var prop in properties)
{
object? valA = prop.GetValue(a);
object? valB = prop.GetValue(b);

// structural compare if they’re sequences
if (valA is System.Collections.IEnumerable seqA && valB is System.Collections.IEnumerable seqB && prop.PropertyType != typeof(string))
{
if (!seqA.Cast<object>().SequenceEqual(seqB.Cast<object>()))
failures.Add(new PropertyDifference { Index = index, PropertyName = prop.Name, ValueA = valA, ValueB = valB });
continue;
}

if (!object.Equals(valA, valB))
failures.Add(new PropertyDifference { Index = index, PropertyName = prop.Name, ValueA = valA, ValueB = valB });
}
}
}

/// <summary>
/// Describes one mismatch: the element position, the property name or marker, and both values.
/// </summary>
public sealed class PropertyDifference
{
public string PropertyName { get; init; } = "";
public int Index { get; init; }

public object? ValueA { get; init; }
public object? ValueB { get; init; }

public override string ToString() =>
$"Index {Index}, Property '{PropertyName}', A = {ValueA ?? "null"}, B = {ValueB ?? "null"}";
}
}

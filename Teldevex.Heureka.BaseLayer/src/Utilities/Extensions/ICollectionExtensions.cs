/*
 * Adds emptiness checks and insertion helpers to ICollection<T>.
 */
using System.Diagnostics.CodeAnalysis;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class ICollectionExtensions
{
public static bool IsEmpty<T>(this ICollection<T> collection)
{
return !collection.Any();
}

public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this ICollection<T>? collection)
{
// Returns true for a null collection as well as an empty one.
return collection?.Any() != true;
}

/// <summary>
/// The initializer runs on the new object before it is added, so the collection only ever receives
/// the initialized instance.
/// </summary>
public static T CreateAndInsert<T>(this ICollection<T> collection, Action<T>? initializer = null) where T : class, new()
{
var obj = new T();
initializer?.Invoke(obj);
collection.Add(obj);
return obj;
}

public static bool AddIfNotNull<T>(this ICollection<T> collection, T? item)
{
if (item == null)
return false;
collection.Add(item);
return true;
}

public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
{
// The null check runs before items is enumerated, so nothing is read from items when the target is
// missing.
ArgumentNullException.ThrowIfNull(collection);
foreach (var item in items)
collection.Add(item);
}
}
}

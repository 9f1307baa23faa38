/*
 * Groups a sequence into a dictionary that maps each key from keyFunc to a list of its elements,
 * keeping the elements in their original order within each group.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions;

public static class GroupedDictionaryEnumerableExtension
{
public static IDictionary<U, ICollection<T>> ToGroupedDictionary<T, U>(this IEnumerable<T> enumerable, Func<T, U> keyFunc)
{
var ret = new Dictionary<U, ICollection<T>>();

foreach (var obj in enumerable)
{
var key = keyFunc(obj);
if (!ret.TryGetValue(key, out ICollection<T>? collection))
ret[key] = collection = new List<T>();

collection.Add(obj);
}

return ret;
}
}

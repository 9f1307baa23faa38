/*
 * Groups a sequence into a dictionary that maps each key from keyFunc to a list of its items,
 * keeping input order within each group.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
	public static class GroupedDictionaryEnumerableExtension
	{
		public static IDictionary<U, ICollection<T>> ToGroupedDictionary<T, U>(this IEnumerable<T> enumerable,
			Func<T, U> keyFunc)
		{
			Dictionary<U, ICollection<T>> retVal = new Dictionary<U, ICollection<T>>();
			foreach (T o in enumerable)
			{
				ICollection<T> dictionaryEntry;
				U key = keyFunc(o);
				// The first item with a new key creates that key's list, and later items with an
				// equal key are appended to it.
				if (!retVal.TryGetValue(key, out dictionaryEntry))
					retVal[key] = dictionaryEntry = new List<T>();
				dictionaryEntry.Add(o);
			}

			return retVal;
		}
	}
}

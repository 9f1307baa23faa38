/*
 * Sorts an IList in place with a recursive quicksort using each element's CompareTo, and returns
 * the same list instance. An empty list gives right = -1, so nothing runs.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
	public class IListSorter
	{
		public static IList<T> SortList<T>(IList<T> list)
			where T : IComparable<T>
		{
			sortList<T>(list, 0, list.Count - 1);
			return list;
		}

		private static void sortList<T>(IList<T> list, int left, int right)
			where T : IComparable<T>
		{
			if (left < right)
			{
				int pi = partition<T>(list, left, right);
				sortList<T>(list, left, pi - 1);
				sortList<T>(list, pi + 1, right);
			}
		}

		private static int partition<T>(IList<T> list, int left, int right)
			where T : IComparable<T>
		{
			int pi, i;
			T pivot;
			// The middle element is the pivot. For example, left 2 and right 7 give 2 + 5/2 = 4.
			// It is parked at right during the scan.
			pi = left + (right - left) / 2; //pivot index
			pivot = list[pi]; //pivot value
			swap<T>(list, pi, right);
			int lowIndex = left;
			// Elements less than the pivot move to the front, while equal ones stay to its right,
			// so the order of equal items is not kept.
			for (i = left; i < right; i++)
			{
				if (list[i].CompareTo(pivot) < 0)
				{
					swap<T>(list, i, lowIndex);
					lowIndex++;
				}
			}

			swap<T>(list, lowIndex, right);
			return (lowIndex);
		}

		private static void swap<T>(IList<T> list, int i1, int i2)
		{
			T swaptTemp = list[i1];
			list[i1] = list[i2];
			list[i2] = swaptTemp;
		}
	}
}

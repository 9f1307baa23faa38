/*
 * Sorts a list in place with a recursive quicksort that uses the middle element as pivot, and
 * returns the same list instance.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public class ListSorter
  { 
    public static IList<T> SortList<T>(IList<T> list) where T : System.IComparable<T>
    {
      // An empty list gives right -1, so nothing is sorted.
      sortList(list, 0, list.Count - 1);

      return list;
    }

    private static void sortList<T>(IList<T> list, int left, int right) where T : System.IComparable<T>
    {
      if (left < right)
      {
        int p = partition(list, left, right);
        sortList(list, left, p - 1);
        sortList(list, p + 1, right);
      }
    }

    private static int partition<T>(IList<T> list, int left, int right) where T : System.IComparable<T>
    {
      // Example: left 2 and right 7 give middle 4. The pivot is parked at right, smaller items are
      // swapped to the front, and the pivot then moves to storeIndex, which is its final position.
      int middle = left + (right - left) / 2;
      T middleT = list[middle];

      swap(list, middle, right);

      int storeIndex = left;
      for (int i = left; i < right; i++)
      {
        if (list[i].CompareTo(middleT) < 0)
        {
          swap(list, i, storeIndex);
          storeIndex++;
        }
      }

      swap(list, storeIndex, right);

      return storeIndex;
    }

    private static void swap<T>(IList<T> list, int i1, int i2)
    {
      T tmp = list[i1];
      list[i1] = list[i2];
      list[i2] = tmp;
    }
  }
}

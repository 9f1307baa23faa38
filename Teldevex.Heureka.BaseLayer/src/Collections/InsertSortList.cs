/*
 * A list kept in ascending order: Add puts each item after the items that compare equal or less,
 * so equal items keep the order they were added in.
 */
using System;
using System.Collections.ObjectModel;

namespace Teldevex.Heureka.BaseLayer.Collections
{
    public class InsertSortList<T> : Collection<T> where T : IComparable<T>
    {
        protected override void InsertItem(int index, T item)
        {
            index = Count;
            while (index > 0 && this[index - 1].CompareTo(item) > 0)
                index--;
            base.InsertItem(index, item);
        }
    }
}

/*
 * A binding list that keeps the last removed item for ListChanged handlers (an ItemDeleted event
 * carries only the old index), moves an item with one ItemMoved event, adds a range with or without
 * events, and after deserialization starts passing its items' property changes on again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
    [Serializable]
    public class ExtendedBindingList<T> : BindingList<T>
    {
        [NonSerialized]
        private T _removedItem;

        public ExtendedBindingList()
        {
        }

        /// <summary>
        /// allowChanges sets AllowNew, AllowEdit and AllowRemove; with false, items are removed only
        /// after AllowRemove is set.
        /// </summary>
        public ExtendedBindingList(bool allowChanges)
        {
            AllowNew = allowChanges;
            AllowEdit = allowChanges;
            AllowRemove = allowChanges;
        }

        /// <summary>
        /// The item removed last; read it in a ListChanged handler for ItemDeleted.
        /// </summary>
        public T GetRemovedItem()
        {
            return _removedItem;
        }

        protected override void RemoveItem(int index)
        {
            _removedItem = this[index];
            base.RemoveItem(index);
        }

        /// <summary>
        /// Adds the items; with raiseListChangedEvents false no ListChanged is raised for them.
        /// </summary>
        public void AddRange(IEnumerable<T> items, bool raiseListChangedEvents)
        {
            bool raise = RaiseListChangedEvents;
            RaiseListChangedEvents = raiseListChangedEvents;
            try
            {
                foreach (T item in items)
                    Add(item);
            }
            finally
            {
                RaiseListChangedEvents = raise;
            }
        }

        /// <summary>
        /// Moves the item by difference places (negative towards the start); a move that would leave
        /// the list, or an item not in it, is ignored.
        /// </summary>
        public void Move(T item, int difference)
        {
            int oldIndex = IndexOf(item);
            int newIndex = oldIndex + difference;
            if (oldIndex < 0 || newIndex < 0 || newIndex >= Count || newIndex == oldIndex)
                return;
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
            if (RaiseListChangedEvents)
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
        }

        /// <summary>
        /// Passes the property changes of the items already in the list on as ItemChanged; items
        /// that came with deserialization are not hooked by the list itself.
        /// </summary>
        public void StartListeningForEvents()
        {
            foreach (T item in Items)
            {
                if (item is INotifyPropertyChanged notifier)
                {
                    notifier.PropertyChanged -= item_PropertyChanged;
                    notifier.PropertyChanged += item_PropertyChanged;
                }
            }
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            int index = IndexOf((T)sender);
            if (index >= 0 && RaiseListChangedEvents)
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
        }
    }
}

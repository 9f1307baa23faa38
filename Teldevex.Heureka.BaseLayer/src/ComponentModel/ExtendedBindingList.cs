/*
 * A binding list that keeps the last removed item for ListChanged handlers (an ItemDeleted event
 * carries only the old index), moves an item with one ItemMoved event, adds a range with or without
 * events, finds an item by a property's value, tells its listeners that an item changed, and after
 * deserialization starts passing its items' property changes on again.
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

        /// <summary>
        /// Tells the list's listeners that the item has changed (ItemChanged at its index); an item
        /// not in the list is ignored.
        /// </summary>
        public void Changed(T item)
        {
            int index = IndexOf(item);
            if (index >= 0)
                ResetItem(index);
        }

        /// <summary>
        /// The first item whose property of that name equals key (Set.SpecialName "Cliques", say),
        /// or the default when none does.
        /// </summary>
        public T Find(string propertyName, object key)
        {
            int index = FindCore(TypeDescriptor.GetProperties(typeof(T))[propertyName], key);
            return index < 0 ? default(T) : this[index];
        }

        /// <summary>
        /// Whether an item's property of that name equals key (a parameter named "parentId", say).
        /// </summary>
        public bool Contains(string propertyName, object key)
        {
            return FindCore(TypeDescriptor.GetProperties(typeof(T))[propertyName], key) >= 0;
        }

        protected override bool SupportsSearchingCore => true;

        protected override int FindCore(PropertyDescriptor prop, object key)
        {
            if (prop == null)
                return -1;
            for (int i = 0; i < Count; i++)
            {
                if (Equals(prop.GetValue(this[i]), key))
                    return i;
            }
            return -1;
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            int index = IndexOf((T)sender);
            if (index >= 0 && RaiseListChangedEvents)
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
        }
    }
}

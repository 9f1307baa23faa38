/*
 * A binding list that also raises an event carrying the removed element after each removal.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Collections
{
    public class BindingListExtended<T> : BindingList<T>
    {
        public event EventHandler<BindingListChangedEventArgs<T>> ItemRemovedExtended;

        protected override void RemoveItem(int index)
        {
            // This is read before removal, because afterwards the index points to the next element
            // or is out of range.
            T removedItem = this[index];
            
            base.RemoveItem(index);

            if (this.ItemRemovedExtended != null)
            {
                this.ItemRemovedExtended(this, new BindingListChangedEventArgs<T>(ListChangedType.ItemDeleted, index, removedItem));
            }
        }
    }
}

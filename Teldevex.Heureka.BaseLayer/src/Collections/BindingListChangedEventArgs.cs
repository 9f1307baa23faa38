/*
 * Extends the standard list-change event data with the affected element, so a handler gets the
 * item along with the change type and indices. Each constructor passes its index and descriptor
 * arguments unchanged to the matching base constructor.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Collections
{
    public class BindingListChangedEventArgs<T> : ListChangedEventArgs
    {
        /// <summary>
        /// Set only by the constructors, to whatever item the raiser passes, including default
        /// values.
        /// </summary>
        public T Item { get; private set; }

        public BindingListChangedEventArgs(ListChangedType type, int newIndex, int oldIndex, T item)
            : base(type, newIndex, oldIndex)
        {
            this.Item = item;
        }

        public BindingListChangedEventArgs(ListChangedType type, int newIndex, PropertyDescriptor propDesc, T item) 
            : base(type, newIndex, propDesc)
        {
            this.Item = item;
        }

        public BindingListChangedEventArgs(ListChangedType type, PropertyDescriptor propDesc, T item)
            : base(type, propDesc)
        {
            this.Item = item;
        }


        public BindingListChangedEventArgs(ListChangedType type, int newIndex, T item) : base(type, newIndex)
        {
            this.Item = item;
        }
    }
}

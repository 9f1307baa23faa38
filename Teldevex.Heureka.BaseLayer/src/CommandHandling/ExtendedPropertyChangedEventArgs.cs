/*
 * Carries a property change as the property's name plus its old and new values, which
 * ChangePropertyCommand uses to set the property in either direction.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
    public class ExtendedPropertyChangedEventArgs : EventArgs
    {
        public object OldValue { get; }
        public object NewValue { get; }
        public string Method { get; }

        public ExtendedPropertyChangedEventArgs(string method, object oldValue, object newValue)
        {
            this.Method = method;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
    }
}

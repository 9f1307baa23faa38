/*
 * Marks a property or event for inclusion in or exclusion from serialization. The flag defaults to
 * true when no argument is given, and ControlTable marks its version-status flags with false.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Event)]
    public class SerializablePropertyAttribute : Attribute
    {
        private bool _serializable;

        public SerializablePropertyAttribute(bool serializable = true)
        {
            _serializable = serializable;
        }

        public bool Serializable
        {
            get { return _serializable; }
            set
            {
                _serializable = value;
            }
        }
    }
}

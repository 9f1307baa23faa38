/*
 * Property descriptor backed by a reflected PropertyInfo. Values are read and written through
 * reflection. Category, display name, description and the read-only state come from attributes on
 * the PropertyInfo itself, not from the array passed to the constructor. Reset and serialization
 * decisions use the DefaultValueAttribute found among the descriptor's attributes. Only the
 * category is cached after first use.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public class HeurekaPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyInfo? _propertyInfo;
        protected String _category;
        private Boolean _readOnly;

        public HeurekaPropertyDescriptor(PropertyInfo pInfo, Attribute[] attributes) : base(pInfo.Name, attributes)
        {
            _propertyInfo = pInfo;
        }

        /// <summary>
        /// Resettable only when a default exists and differs from the current value. A null default
        /// makes any non-null value resettable. Equals compares boxed types too, so an int default
        /// of 0 against a double 0.0 counts as different.
        /// </summary>
        public override Boolean CanResetValue(Object component)
        {
            DefaultValueAttribute? attribute = this.Attributes.OfType<DefaultValueAttribute>().FirstOrDefault();

            if (attribute == null)
            {
                return false;
            }

            if (attribute.Value == null)
            {
                return GetValue(component) != null;
            }

            return !attribute.Value.Equals(GetValue(component));
        }

        public override void ResetValue(Object component)
        {
            DefaultValueAttribute? attribute = this.Attributes.OfType<DefaultValueAttribute>().FirstOrDefault();
            if (attribute == null)
            {
                return;
            }

            // SetValue ignores properties without a public setter, so a reset does nothing for
            // those.
            SetValue(component, attribute.Value);
        }

        public override Type? ComponentType
        {
            get { return _propertyInfo.DeclaringType; }
        }

        public override String Category
        {
            get
            {
                // Computed once and kept in the protected field, which a subclass can assign
                // beforehand to override it.
                if (_category == null)
                {
                    var attribute = (CategoryAttribute?)Attribute.GetCustomAttribute(_propertyInfo, typeof(CategoryAttribute));
                    if (attribute == null || attribute.Category == null)
                    {
                        _category = String.Empty;
                    }
                    else
                    {
                        _category = attribute.Category;
                    }
                }

                return _category;
            }
        }

        public override String DisplayName
        {
            get
            {
                var attribute = (DisplayNameAttribute?)Attribute.GetCustomAttribute(_propertyInfo, typeof(DisplayNameAttribute));
                if (attribute != null)
                {
                    return attribute.DisplayName;
                }

                return _propertyInfo.Name;
            }
        }

        public override String Description
        {
            get
            {
                var attribute = (DescriptionAttribute?)Attribute.GetCustomAttribute(_propertyInfo, typeof(DescriptionAttribute));
                if (attribute != null)
                {
                    return attribute.Description;
                }

                return String.Empty;
            }
        }

        public override Object? GetValue(Object? component)
        {
            if (component != null)
            {
                return _propertyInfo.GetValue(component, null);
            }

            return null;
        }

        /// <summary>
        /// Checked in order: SetReadOnly, then a ReadOnlyAttribute on the property (which can also
        /// declare it writable), then whether the property has a setter.
        /// </summary>
        public override Boolean IsReadOnly
        {
            get
            {
                if (_readOnly)
                {
                    return true;
                }

                var attribute = (ReadOnlyAttribute?)Attribute.GetCustomAttribute(_propertyInfo, typeof(ReadOnlyAttribute));
                if (attribute != null)
                {
                    return attribute.IsReadOnly;
                }

                return !_propertyInfo.CanWrite;
            }
        }

        public override String Name
        {
            get
            {
                return _propertyInfo.Name;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return _propertyInfo.PropertyType;
            }
        }

        /// <summary>
        /// Without a default, every writable property is serialized. With a default, a null current
        /// value is never serialized; any other value is serialized only when it differs from the
        /// default.
        /// </summary>
        public override Boolean ShouldSerializeValue(Object? component)
        {
            DefaultValueAttribute? attribute = this.Attributes.OfType<DefaultValueAttribute>().FirstOrDefault();

            if (attribute == null)
            {
                return !IsReadOnly;
            }

            Object? currentValue = GetValue(component);
            if (currentValue == null)
            {
                return false;
            }

            return !currentValue.Equals(attribute.Value);
        }

        public override void SetValue(Object? component, Object? value)
        {
            // GetSetMethod() returns only a public setter, so writes to properties without one are
            // dropped without error.
            if (_propertyInfo.GetSetMethod() == null)
            {
                return;
            }

            _propertyInfo.SetValue(component, value, null);
        }

        internal void SetReadOnly()
        {
            _readOnly = true;
        }
    }
}

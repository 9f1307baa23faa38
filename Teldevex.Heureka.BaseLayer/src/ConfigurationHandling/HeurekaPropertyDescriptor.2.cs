using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    /// <summary>
    /// Property descriptor backed by reflection that reads Category, DisplayName, Description and
    /// ReadOnly from attributes on the property.
    /// </summary>
    public class HeurekaPropertyDescriptor : PropertyDescriptor
    {
        readonly PropertyInfo _propertyInfo; // System.Reflection based descriptor of the observed object's property that is being observed.

        protected string _category;

        // Flag set when the property is READ ONLY.
        bool _readOnly = false;

        /// <summary>
        /// HeurekaPropertyDescriptor constructor
        /// </summary>
        /// <param name="pInfo">System.Reflection.PropertyInfo for the observed class property</param>
        /// <param name="attributes">Attributes attached to the System.Reflection.PropertyInfo</param>
        public HeurekaPropertyDescriptor(
            PropertyInfo pInfo,
            Attribute[] attributes)
            : base(pInfo.Name, attributes)
        {
            _propertyInfo = pInfo;
        }

        public override bool CanResetValue(object component)
        {
            var defaultValue = this.Attributes.OfType<DefaultValueAttribute>().FirstOrDefault();
            if (defaultValue == null) return false;
            // A null default can be reset only when the current value is not null.
            if (defaultValue.Value == null) return GetValue(component) != null;
            return !defaultValue.Value.Equals(GetValue(component));
        }

        public override void ResetValue(object component)
        {
            var defaultValue = this.Attributes.OfType<DefaultValueAttribute>().FirstOrDefault();
            if (defaultValue == null) return;
            SetValue(component, defaultValue.Value);
        }

        /// <summary>
        /// Gets the type of the component this HeurekaPropertyDescriptor is intended for.
        /// </summary>
        /// <value>Type</value>
        public override Type ComponentType
        {
            get { return _propertyInfo.DeclaringType; }
        }

        public override string Category
        {
            get
            {

                // Category is cached after the first read; an empty string means no category.
                if (_category == null)             // Not cached. Fill it now and subsequent requests will return it.
                {
                    var attribute = (CategoryAttribute)Attribute.GetCustomAttribute(_propertyInfo, typeof(CategoryAttribute));
                    if (attribute == null || attribute.Category == null)
                        _category = string.Empty;
                    else
                        _category = attribute.Category;
                }
                return _category;
            }
        }

        /// <summary>
        /// Gets a friendly name for the property.
        /// </summary>
        /// <value>String representing a property name as it appears on the user interface</value>
        public override string DisplayName
        {
            get
            {
                var attrib = (DisplayNameAttribute)Attribute.GetCustomAttribute(_propertyInfo, typeof(DisplayNameAttribute));

                if (attrib != null)
                    return attrib.DisplayName;
                else
                    return _propertyInfo.Name;
            }
        }

        public override string Description
        {
            get
            {
                var attrib = (DescriptionAttribute)Attribute.GetCustomAttribute(_propertyInfo, typeof(DescriptionAttribute));

                if (attrib != null)
                    return attrib.Description;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the current value of the property.
        /// </summary>
        /// <param name="component">The component whose property must be read</param>
        /// <returns>Value of the property</returns>
        public override object GetValue(object component)
        {
            if (component == null) return null;
            return _propertyInfo.GetValue(component, null);
        }

        public override bool IsReadOnly
        {
            get
            {
                // SetReadOnly overrides attributes; otherwise an explicit ReadOnly attribute wins
                // over whether a setter exists.
                if (_readOnly)
                    return true;

                var rdAttrib =
                    (ReadOnlyAttribute)Attribute.GetCustomAttribute(_propertyInfo, typeof(ReadOnlyAttribute));

                if (rdAttrib != null)
                    return rdAttrib.IsReadOnly;                  // It is set explicitly!

                return !_propertyInfo.CanWrite;                 // Read only only if there is no way to writeback to the property.
            }
        }

        /// <summary>
        /// Name of the property itself.
        /// This is NOT the friendly name like "Calibration Points" or "Name", it is the
        /// property name in the strongly typed class itself - that is "calibration_points" and "name".
        /// </summary>
        /// <value>The internal name of the property</value>
        public override string Name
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
        /// Indicates whether property shall be serialized or not.
        /// </summary>
        /// <param name="component">The component whose property must be queried</param>
        /// <returns>true if the property must be saved else false</returns>
        public override bool ShouldSerializeValue(object component)
        {
            var defaultValue = this.Attributes.OfType<DefaultValueAttribute>().FirstOrDefault();
            // Without a default, writable properties are always serialized; with one, a null value
            // is never serialized.
            if (defaultValue == null) return !IsReadOnly;
            var v = GetValue(component);
            if (v == null) return false;
            return !v.Equals(defaultValue.Value);
        }

        /// <summary>
        /// Sets the value of the property.<BR>
        /// Note well that the class property is mutable, so this is a function with side effects.
        /// </summary>
        /// <param name="component">Component whose property should be set</param>
        /// <param name="value">Value to set</param>
        public override void SetValue(object component, object value)
        {
            // Properties without a public setter ignore writes instead of throwing.
            if (_propertyInfo.GetSetMethod() == null)
                return;
            _propertyInfo.SetValue(component, value, null);
        }

        internal void SetReadOnly()
        {
            _readOnly = true;
        }
    }
}

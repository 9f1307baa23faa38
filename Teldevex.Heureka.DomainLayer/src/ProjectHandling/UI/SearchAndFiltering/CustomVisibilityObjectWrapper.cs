/*
 * Stands in a property grid for another object and shows that object's properties, less the ones
 * named in HiddenProperties. The properties themselves still read and write the wrapped object,
 * which is also the owner a type editor gets.
 */
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SearchAndFiltering
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class CustomVisibilityObjectWrapper : ICustomTypeDescriptor
    {
        public CustomVisibilityObjectWrapper(object wrappedObject)
        {
            WrappedObject = wrappedObject;
        }

        public object WrappedObject { get; }

        /// <summary>
        /// Names of the properties the grid does not show.
        /// </summary>
        public HashSet<string> HiddenProperties { get; set; } = new HashSet<string>();

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var all = attributes == null ? TypeDescriptor.GetProperties(WrappedObject) : TypeDescriptor.GetProperties(WrappedObject, attributes);
            return new PropertyDescriptorCollection(all.Cast<PropertyDescriptor>().Where(p => !HiddenProperties.Contains(p.Name)).ToArray(), true);
        }

        public PropertyDescriptorCollection GetProperties() => GetProperties(null);

        public object GetPropertyOwner(PropertyDescriptor pd) => WrappedObject;

        public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(WrappedObject);

        public string GetClassName() => TypeDescriptor.GetClassName(WrappedObject);

        public string GetComponentName() => TypeDescriptor.GetComponentName(WrappedObject);

        public TypeConverter GetConverter() => TypeDescriptor.GetConverter(WrappedObject);

        public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(WrappedObject);

        public PropertyDescriptor GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(WrappedObject);

        public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(WrappedObject, editorBaseType);

        public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(WrappedObject, attributes);

        public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(WrappedObject);

        public override string ToString() => WrappedObject?.ToString();
    }
}

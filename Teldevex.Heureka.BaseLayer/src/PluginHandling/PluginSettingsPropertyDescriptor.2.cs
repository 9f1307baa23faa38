/*
 * Exposes one property of a plugin settings object as a property descriptor whose value is stored
 * in a ControlTable, keyed by the parent property name and the sub-property name. The constructor
 * copies the category, borrows the editor of the real property's own descriptor, and marks complex
 * types as expandable. After each set, the notify delegate receives the parent property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.BaseLayer.PluginHandling;

public class PluginSettingsPropertyDescriptor : HeurekaPropertyDescriptor
{
    private readonly string _propertyName;

    private readonly PropertyInfo _subPropertyInfo;

    private readonly Action<string> _propertyChangedNotifyDelegate;

    private AttributeCollection _attributes;

    private PropertyDescriptor _subPropDesc;

    public PluginSettingsPropertyDescriptor(string parentPropertyName, PropertyInfo subProp, Attribute[] attributes, Action<string> propertyChangedNotifyDelegate) : base(subProp, attributes)
    {
        _propertyName = parentPropertyName;
        _subPropertyInfo = subProp;
        // Looked up by name on the declaring type so GetEditor can defer to the editor registered
        // for the real property.
        _subPropDesc = TypeDescriptor.GetProperties(subProp.DeclaringType)[subProp.Name];
        _propertyChangedNotifyDelegate = propertyChangedNotifyDelegate;
        if (attributes.OfType<CategoryAttribute>().FirstOrDefault() is CategoryAttribute categoryAttribute)
        {
            _category = categoryAttribute.Category;
        }

        List<Attribute> list = new List<Attribute>(attributes);
        TypeConverterAttribute converterAttr = attributes.OfType<TypeConverterAttribute>().FirstOrDefault();
        EditorAttribute editorAttr = attributes.OfType<EditorAttribute>().FirstOrDefault();

        // A property of a custom class type with no converter or editor gets
        // ExpandableObjectConverter so that its members can be expanded; string, enum and
        // primitive properties are left unchanged.
        if (converterAttr == null && editorAttr == null && !isTypeExpandableByDefault(subProp.PropertyType))
        {
            list.Add(new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
        }

        _attributes = new AttributeCollection(list.ToArray());
    }

    /// <summary>
    /// True for exactly the types that never receive the expandable converter.
    /// </summary>
    private bool isTypeExpandableByDefault(Type t)
    {
        return t.IsPrimitive || t.IsEnum || t == typeof(string);
    }

    public override object GetEditor(Type editorBaseType)
    {
        return _subPropDesc?.GetEditor(editorBaseType) ?? base.GetEditor(editorBaseType);
    }

    public override AttributeCollection Attributes => _attributes;

    public override object GetValue(object component)
    {
        // Any component other than a ControlTable reads as null.
        if (component is not ControlTable ct)
        {
            return null;
        }

        return ct.GetPluginSettingForProperty(this._propertyName, this._subPropertyInfo.Name);
    }

    public override void SetValue(object component, object value)
    {
        if (component is ControlTable ct)
        {
            ct.SetPluginSettingForProperty(this._propertyName, this._subPropertyInfo.Name, value);
        }

        // Called even when the component is not a ControlTable, in which case nothing was stored.
        _propertyChangedNotifyDelegate(this._propertyName);
    }
}

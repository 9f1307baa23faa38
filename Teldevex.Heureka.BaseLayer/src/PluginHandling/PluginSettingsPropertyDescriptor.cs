/*
 * Wraps one sub-property under a named parent property as a property descriptor whose value is
 * stored in a ControlTable rather than on an object instance. Reads and writes go to the
 * ControlTable, keyed by the parent name plus the sub-property name, and each write then calls the
 * notify delegate with the parent name.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.PluginHandling;

public class PluginSettingsPropertyDescriptor : HeurekaPropertyDescriptor {
	private readonly string _propertyName;
	private readonly PropertyInfo _subPropertyInfo;
	private readonly Action<string> _propertyChangedNotifyDelegate;

	private AttributeCollection _attributes;
	private PropertyDescriptor _subPropDesc;

	public PluginSettingsPropertyDescriptor(string parentPropertyName, PropertyInfo subProp, Attribute[] attributes, Action<string> propertyChangedNotifyDelegate)
			: base(subProp, attributes) {
		_propertyName = parentPropertyName;
		_subPropertyInfo = subProp;
		// Looks up the standard descriptor for the same property on its declaring type, so
		// GetEditor can hand back that property's own editor.
		_subPropDesc = TypeDescriptor.GetProperties(subProp.DeclaringType)[subProp.Name];
		_propertyChangedNotifyDelegate = propertyChangedNotifyDelegate;


		var categoryAttr = attributes.OfType<CategoryAttribute>().FirstOrDefault();
		if (categoryAttr != null) {
			_category = categoryAttr.Category;
		}

		var attrs = new List<Attribute>(attributes);
		var typeConverterAttr = attributes.OfType<TypeConverterAttribute>().FirstOrDefault();
		var editorAttr = attributes.OfType<EditorAttribute>().FirstOrDefault();

		// Adds ExpandableObjectConverter only for types that are not primitive, enum or string and
		// have no explicit converter or editor, so nested objects can be expanded in a grid.
		if (typeConverterAttr is null && editorAttr is null && !isTypeExpandableByDefault(subProp.PropertyType)) {
			attrs.Add(new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
		}
		_attributes = new AttributeCollection(attrs.ToArray());
	}

	private bool isTypeExpandableByDefault(Type t) {
		return t.IsPrimitive || t.IsEnum || t == typeof(string);
	}

	public override object GetEditor(Type editorBaseType) {
		return _subPropDesc?.GetEditor(editorBaseType) ?? base.GetEditor(editorBaseType);
	}

	public override AttributeCollection Attributes => _attributes;

	public override object GetValue(object component) {
		// Yields null when the component is not a ControlTable.
		return (component as ControlTable)?.GetPluginSettingForProperty(_propertyName, _subPropertyInfo.Name);
	}

	public override void SetValue(object component, object value) {
		(component as ControlTable)?.SetPluginSettingForProperty(_propertyName, _subPropertyInfo.Name, value);
		// Notification runs even when the component was not a ControlTable and nothing was stored.
		_propertyChangedNotifyDelegate(_propertyName);
	}
}

/*
 * Expands a nested object property in a property grid and decides, for each sub-property, whether
 * its value differs from a default. That default comes from an ObjectDefaultValuesAttribute on the
 * owning property. GetProperties finds the real owner of the property and reads the attribute's
 * Value. It then wraps each sub-property descriptor so that ShouldSerializeValue compares against
 * the matching value of that default object. Without the attribute, the plain descriptors are
 * returned. Either way they are sorted into the order in which reflection lists the property
 * type's public properties.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	#region class DefaultValueObjectConverter
	public class DefaultValueObjectConverter : ExpandableObjectConverter
	{
		#region class DefaultValuePropertyDescriptor
		/// <summary>
		/// Everything is forwarded to the wrapped descriptor except the serialization test, which
		/// compares against the stored default.
		/// </summary>
		private class DefaultValuePropertyDescriptor : PropertyDescriptor
		{
			#region Class members

			private System.ComponentModel.PropertyDescriptor _pd;
			/// <summary>
			/// Holds the value of the same-named property on the default object, which may be null.
			/// </summary>
			private object _defaultValue;

			#endregion
			
			#region Construction

			public DefaultValuePropertyDescriptor(System.ComponentModel.PropertyDescriptor pd, object defaultValue) : base(pd)
			{
				_pd = pd;
				_defaultValue = defaultValue;
			}
			#endregion

			#region Overridden methods from PropertyDescriptor

			public override AttributeCollection Attributes
			{
				get { return _pd.Attributes; }
			}

			protected override void FillAttributes(System.Collections.IList attributeList)
			{
				attributeList.Add(ReadOnlyAttribute.Yes);
			}
			public override System.Type ComponentType
			{
				get { return _pd.ComponentType; }
			}

			public override TypeConverter Converter
			{
				get { return _pd.Converter; }
			}

			public override object GetEditor(System.Type editorBaseType)
			{
				return _pd.GetEditor(editorBaseType);
			}

			public override bool IsReadOnly
			{
				get { return _pd.IsReadOnly; }
			}

			public override System.Type PropertyType
			{
				get { return _pd.PropertyType; }
			}

			public override bool CanResetValue(Object component)
			{
				return _pd.CanResetValue(component);
			}

			public override Object GetValue(Object component)
			{
				return _pd.GetValue(component);
			}

			public override void ResetValue(Object component)
			{
				_pd.ResetValue(component);
			}

			public override void SetValue(Object component, Object val)
			{
				_pd.SetValue(component, val);
			}

			public override bool ShouldSerializeValue(Object component)
			{
				// object.Equals handles nulls and boxed values. For example, a default of 0.5 and
				// a current 0.5 compare equal, so the value is not serialized and the grid shows
				// it as unchanged.
				return !object.Equals(_pd.GetValue(component), _defaultValue);

			}
			#endregion
		}
		#endregion

		#region Overridden methods from ExpandableObjectConverter
		public override PropertyDescriptorCollection 
			GetProperties(ITypeDescriptorContext context, 
			object value, 
			Attribute[] attributes)
		{
			PropertyDescriptorCollection pds = base.GetProperties(context, value, attributes);

			PropertyInfo[] props = context.PropertyDescriptor.PropertyType.GetProperties();

			object obj = context.Instance;
			// When the instance supplies its own descriptors, the object that actually owns the
			// property is fetched from it, so the attribute lookup below reaches the right type.
			ICustomTypeDescriptor ictd = context.Instance as ICustomTypeDescriptor;
			if (ictd != null)
			{
				PropertyDescriptor pd = ictd.GetProperties().Find(context.PropertyDescriptor.Name, false);
				obj = ictd.GetPropertyOwner(pd);
			}

			// The attribute is looked up by the outer property's name on the owner's runtime type,
			// and it is optional.
			ObjectDefaultValuesAttribute defvalues = Attribute.GetCustomAttribute(obj.GetType().GetProperty(context.PropertyDescriptor.Name), typeof(ObjectDefaultValuesAttribute)) as ObjectDefaultValuesAttribute;

			if (defvalues != null)
			{
				object o = defvalues.Value;
				PropertyDescriptor[] defpds = new PropertyDescriptor[pds.Count];
				for(int i=0; i<pds.Count; i++)
				{
					PropertyDescriptor pd = pds[i];
					// Reads, through reflection on the declared property type, the default
					// object's property with the same name as the sub-descriptor.
					object val = context.PropertyDescriptor.PropertyType.GetProperty(pd.Name).GetValue(o, new object[] {});
					defpds[i] = new DefaultValuePropertyDescriptor(pd, val);
				}
				pds = new PropertyDescriptorCollection(defpds);
			}

			string[] orderArray = new string[props.Length];
			for(int i=0; i<props.Length; i++)
				orderArray[i] = props[i].Name;

			// Sort takes the names in the order Type.GetProperties returns them, so sub-properties
			// follow that order instead of the alphabetical one.
			return pds.Sort(orderArray);
		}

		/// <summary>
		/// Always returns true, so the grid offers expansion for every property that uses this
		/// converter.
		/// </summary>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context) 
		{
			return true;
		}
		#endregion
	}
	#endregion
}

/*
 * Lets the property grid edit a [Flags] enum one flag at a time: the property expands into one
 * true/false row per named value, described by that value's Description attribute, and the rows
 * together make the new value (the grid builds it with CreateInstance, as it does for a Point).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public class FlagsEnumConverter : EnumConverter
	{
		public FlagsEnumConverter(Type type)
			: base(type)
		{
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			var rows = EnumType.GetFields(BindingFlags.Public | BindingFlags.Static)
				.Where(f => Convert.ToUInt64(f.GetValue(null)) != 0)
				.Select(f => (PropertyDescriptor)new FlagPropertyDescriptor(EnumType, f));
			return new PropertyDescriptorCollection(rows.ToArray());
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// The value whose flags are the rows set to true.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			ulong bits = 0;
			foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (propertyValues[field.Name] is bool set && set)
					bits |= Convert.ToUInt64(field.GetValue(null));
			}
			return Enum.ToObject(EnumType, bits);
		}

		/// <summary>
		/// One flag of the value: true when all its bits are set.
		/// </summary>
		private class FlagPropertyDescriptor : PropertyDescriptor
		{
			private readonly Type _enumType;
			private readonly ulong _bits;

			public FlagPropertyDescriptor(Type enumType, FieldInfo field)
				: base(field.Name, field.GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<Attribute>().ToArray())
			{
				_enumType = enumType;
				_bits = Convert.ToUInt64(field.GetValue(null));
			}

			public override Type ComponentType => _enumType;
			public override bool IsReadOnly => false;
			public override Type PropertyType => typeof(bool);

			public override object GetValue(object component)
			{
				return (Convert.ToUInt64(component) & _bits) == _bits;
			}

			// The enum value is boxed, so a row cannot change it in place: the grid makes the new
			// value through the converter's CreateInstance.
			public override void SetValue(object component, object value)
			{
			}

			public override bool CanResetValue(object component) => false;
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) => false;
		}
	}
}

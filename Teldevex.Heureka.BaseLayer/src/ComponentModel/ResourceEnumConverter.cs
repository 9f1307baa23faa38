/*
 * Shows enum values as localized text. The text of a value is the resource string named
 * "<EnumType>_<Value>" in the resource manager given by the subclass, in the UI culture, or the
 * value's name where there is none. A combination of [Flags] values that has no name of its own
 * shows the texts of its flags separated by ", ". Text converts back to the value, so the
 * property grid and the combo boxes can offer the texts. The static helpers find the converter
 * that the enum type names with its TypeConverter attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public class ResourceEnumConverter : EnumConverter
	{
		private const string FlagSeparator = ", ";

		private readonly ResourceManager _resourceManager;
		private readonly bool _isFlagEnum;

		/// <summary>
		/// Where the texts come from; subclasses read their own extra texts from it.
		/// </summary>
		protected ResourceManager ResourceManager => _resourceManager;

		public ResourceEnumConverter(Type type, ResourceManager resourceManager)
			: base(type)
		{
			_resourceManager = resourceManager;
			_isFlagEnum = type.IsDefined(typeof(FlagsAttribute), false);
		}

		/// <summary>
		/// The text of one named value, in the UI culture (culture is the one of the conversion, which
		/// subclasses may use).
		/// </summary>
		protected virtual string getValueText(CultureInfo culture, object value)
		{
			string name = Enum.GetName(EnumType, value);
			if (name == null)
				return null;
			string text = _resourceManager?.GetString(EnumType.Name + "_" + name, CultureInfo.CurrentUICulture);
			return string.IsNullOrEmpty(text) ? name : text;
		}

		/// <summary>
		/// The texts of the single-bit flags set in value, or null when the bits are not all
		/// covered by named flags.
		/// </summary>
		private string getFlagValueText(CultureInfo culture, object value)
		{
			ulong bits = Convert.ToUInt64(value);
			ulong covered = 0;
			var texts = new List<string>();
			foreach (object flag in Enum.GetValues(EnumType))
			{
				ulong flagBits = Convert.ToUInt64(flag);
				if (flagBits != 0 && (flagBits & (flagBits - 1)) == 0 && (bits & flagBits) == flagBits)
				{
					texts.Add(getValueText(culture, flag));
					covered |= flagBits;
				}
			}
			return covered == bits ? string.Join(FlagSeparator, texts) : null;
		}

		protected virtual object getValue(CultureInfo culture, string text)
		{
			foreach (object value in Enum.GetValues(EnumType))
			{
				if (text == getValueText(culture, value))
					return value;
			}
			return null;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text)
			{
				object result = getValue(culture, text);
				if (result == null && _isFlagEnum && text.Contains(FlagSeparator.Trim()))
				{
					ulong bits = 0;
					foreach (string part in text.Split(new[] { FlagSeparator.Trim() }, StringSplitOptions.RemoveEmptyEntries))
					{
						object flag = getValue(culture, part.Trim());
						if (flag == null)
							return base.ConvertFrom(context, culture, value);
						bits |= Convert.ToUInt64(flag);
					}
					result = Enum.ToObject(EnumType, bits);
				}
				return result ?? base.ConvertFrom(context, culture, value);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value != null && destinationType == typeof(string) && EnumType.IsInstanceOfType(value))
			{
				string text = getValueText(culture, value);
				if (text == null && _isFlagEnum)
					text = getFlagValueText(culture, value);
				return text ?? value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// The localized text of value, through the converter its enum type names.
		/// </summary>
		public static string ConvertToString(Enum value)
		{
			if (value == null)
				return null;
			return TypeDescriptor.GetConverter(value.GetType()).ConvertToString(value);
		}

		public static string ConvertGenericToString<T>(T value)
		{
			return TypeDescriptor.GetConverter(typeof(T)).ConvertToString(value);
		}

		/// <summary>
		/// Every value of the enum type with its localized text, in declaration order.
		/// </summary>
		public static List<KeyValuePair<Enum, string>> GetValues(Type enumType)
		{
			TypeConverter converter = TypeDescriptor.GetConverter(enumType);
			return Enum.GetValues(enumType).Cast<Enum>()
				.Select(v => new KeyValuePair<Enum, string>(v, converter.ConvertToString(v)))
				.ToList();
		}
	}
}

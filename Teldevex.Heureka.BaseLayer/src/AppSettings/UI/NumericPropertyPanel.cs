/*
 * Edits a numeric setting as free text and parses that text back into the setting's own numeric
 * type on every read. The type comes from the initial value's runtime type and must be one of the
 * eleven primitive numeric types, checked by isNumericType. IsValid and GetError both depend on
 * whether the current text parses. Text that fails to parse or falls out of range makes GetValue
 * return null.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	internal class NumericPropertyPanel : PropertySettingsPanel
	{
		TextBox _textBox;
		/// <summary>
		/// Runtime type of the initial value; it chooses which Convert method parses the text.
		/// </summary>
		Type _valueType;

		public NumericPropertyPanel(PropertyInfo pInfo, object value)
			: base(pInfo)
		{
			_valueType = value.GetType();
			if (!isNumericType(_valueType))
				throw new ArgumentException("Value is not of a numeric type", "value");
			var label = new Label { Text = PropertyName, AutoSize = true, Location = new System.Drawing.Point(3, 3) };
			Controls.Add(label);
			_textBox = new TextBox()
			{
				Width = 60,
				Location = new System.Drawing.Point(label.Width + 10, 0),
			};
			Controls.Add(_textBox);
			Height = 25;
			SetValue(value);
		}

		public override bool IsValid()
		{
			return GetValue() != null;
		}

		public override object GetValue()
		{
			if (_valueType == null)
				return null;
			// Trimmed first, so surrounding spaces don't fail the parse; Convert parses with the
			// current culture, so the decimal separator follows the user's locale.
			string text = _textBox.Text.Trim();
			try 
			{
				switch (Type.GetTypeCode(_valueType))
				{
					// With a Byte setting, "12" gives 12, "300" throws OverflowException and "1.5"
					// throws FormatException, both ending in null.
					case TypeCode.Byte:		return Convert.ToByte(text);
					case TypeCode.Decimal:	return Convert.ToDecimal(text);
					case TypeCode.Double:	return Convert.ToDouble(text);
					case TypeCode.Int16:	return Convert.ToInt16(text);
					case TypeCode.Int32:	return Convert.ToInt32(text);
					case TypeCode.Int64:	return Convert.ToInt64(text);
					case TypeCode.SByte:	return Convert.ToSByte(text);
					case TypeCode.Single:	return Convert.ToSingle(text);
					case TypeCode.UInt16:	return Convert.ToUInt16(text);
					case TypeCode.UInt32:	return Convert.ToUInt32(text);
					case TypeCode.UInt64:	return Convert.ToUInt64(text);
					case TypeCode.Object:
						if (_valueType.IsGenericType && _valueType.GetGenericTypeDefinition() == typeof(Nullable<>))
							return isNumericType(Nullable.GetUnderlyingType(_valueType));
						else
							return null;
					default: break;
				}
			}
			catch (FormatException)
			{
				// Empty text lands here too, because Convert.ToInt32("") throws FormatException.
				return null;
			}
			catch (OverflowException)
			{
				return null;
			}
			return null;
		}

		public override string GetError()
		{
			// Parses the text again through IsValid, so the message tracks the current text.
			if (!IsValid())
				return "Incorrect format";
			return string.Empty;
		}

		public sealed override void SetValue(object value)
		{
			// ToString uses the current culture, matching the culture that GetValue parses with.
			_textBox.Text = value.ToString();
		}

		/// <summary>
		/// Nullable&lt;T&gt; reports TypeCode.Object, so it is checked by recursing on T; int? goes
		/// Object, then Int32, then true.
		/// </summary>
		bool isNumericType(Type type)
		{

			if (type == null)
				return false;
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Single:
					return true;
				case TypeCode.Object:
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
						return isNumericType(Nullable.GetUnderlyingType(type));
					else
						return false;
			}
			// Boolean, Char, String, DateTime and other type codes are not numeric.
			return false;
		}
	}
}

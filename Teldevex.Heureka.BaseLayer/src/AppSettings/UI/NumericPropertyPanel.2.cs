/*
 * Edits a numeric setting in a text box. The numeric type comes from the initial value's runtime
 * type. GetValue parses the trimmed text back into that type and returns null when the text does
 * not parse or does not fit, and IsValid and GetError report that result.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	class NumericPropertyPanel : PropertySettingsPanel
	{
		private TextBox _textBox;
		private Type _valueType;
		
		public NumericPropertyPanel(PropertyInfo pInfo, object value) : base(pInfo)
		{
			// A boxed value carries its runtime type, so for an int property the panel parses to
			// Int32.
			_valueType = value.GetType();

			if (!isNumericType(_valueType))
			{
				throw new ArgumentException(@"Value is not of a numeric type", "value");
			}

			// text
			Label label = new Label()
			{ 
				Text = PropertyName, 
				AutoSize = true, 
				Location = new Point(3, 3) 
			};
			Controls.Add(label);

			_textBox = new TextBox()
			{ 
				Width = 60, 
				Location = new Point(label.Width + 10, 0)
			};
			Controls.Add(_textBox);
			Height = 25;

			SetValue(value);
		}

		#region implemented methods

		public override bool IsValid()
		{
			return GetValue() != null;
		}

		public override object GetValue()
		{
			if (_valueType == null)
			{
				return null;
			}

			// Surrounding spaces are ignored, while empty text fails to parse and makes the panel
			// invalid.
			string txt = _textBox.Text.Trim();

			try
			{
				// Example for Int32: " 42 " gives 42, "4.2" throws FormatException and
				// "3000000000" throws OverflowException, and both exceptions become null. Parsing
				// follows the current culture, as does ToString in SetValue, so the text shown
				// parses back to the same value.
				switch (Type.GetTypeCode(_valueType))
				{
					case TypeCode.Byte:
						return Convert.ToByte(txt);
					case TypeCode.Decimal:
						return Convert.ToDecimal(txt);
					case TypeCode.Double:
						return Convert.ToDouble(txt);
					case TypeCode.Int16:
						return Convert.ToInt16(txt);
					case TypeCode.Int32:
						return Convert.ToInt32(txt);
					case TypeCode.Int64:
						return Convert.ToInt64(txt);
					case TypeCode.SByte:
						return Convert.ToSByte(txt);
					case TypeCode.Single:
						return Convert.ToSingle(txt);
					case TypeCode.UInt16:
						return Convert.ToUInt16(txt);
					case TypeCode.UInt32:
						return Convert.ToUInt32(txt);
					case TypeCode.UInt64:
						return Convert.ToUInt64(txt);
					case TypeCode.Object:
						if (_valueType.IsGenericType && _valueType.GetGenericTypeDefinition() == typeof (Nullable<>))
						{
							return isNumericType(Nullable.GetUnderlyingType(_valueType));
						}
						return null;
				}
			}
			catch (FormatException)
			{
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
			if (!IsValid())
			{
				// IsValid parses the text again; AppSettingsCategorySimple shows this message only
				// for invalid panels.
				return @"Incorrect format";
			}

			return string.Empty;
		}

		public override sealed void SetValue(object value)
		{
			_textBox.Text = value.ToString();
		}
		#endregion

		/// <summary>
		/// Unlike the category's check, this one does not exclude enums; the category never sends
		/// enums to this panel.
		/// </summary>
		private bool isNumericType(Type type)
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
					return false;
			}
			return false;
		}
	}
}

/*
 * Shows a fraction as a percentage and reads a percentage back as a fraction: 0.75 is shown as
 * "75 %", and "75 %" or "75" is stored as 0.75. The value keeps the type of the property
 * (double or float).
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public class PercentTypeConverter : TypeConverter
	{
		public static string ConvertFractionToPercentString(double fraction)
		{
			return ConvertFractionToPercentString(fraction, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Reads "75 %" or "75" in the current culture as 0.75; false, with 0, for text that is no
		/// number.
		/// </summary>
		public static bool PercentStringToFraction(string text, out double fraction)
		{
			fraction = 0;
			if (text == null || !double.TryParse(text.Replace("%", string.Empty).Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out double percent))
				return false;
			fraction = percent / 100;
			return true;
		}

		private static string ConvertFractionToPercentString(double fraction, CultureInfo culture)
		{
			return (fraction * 100).ToString("0.##", culture) + " %";
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text)
			{
				double percent = double.Parse(text.Replace("%", string.Empty).Trim(), NumberStyles.Float, culture ?? CultureInfo.CurrentCulture);
				Type type = context?.PropertyDescriptor?.PropertyType ?? typeof(double);
				return Convert.ChangeType(percent / 100, type, CultureInfo.InvariantCulture);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is IConvertible)
				return ConvertFractionToPercentString(Convert.ToDouble(value, CultureInfo.InvariantCulture), culture ?? CultureInfo.CurrentCulture);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

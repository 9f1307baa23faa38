/*
 * Shows a numeric property with the unit its UnitAttribute names after the value ("3 trees/ha")
 * and reads such a text back, with or without the unit, into the property's own type.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class UnitTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text && context?.PropertyDescriptor != null)
            {
                string unit = unitOf(context);
                text = text.Trim();
                if (unit.Length > 0 && text.EndsWith(unit, StringComparison.Ordinal))
                {
                    text = text.Substring(0, text.Length - unit.Length).Trim();
                }
                return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType).ConvertFromString(context, culture, text);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                string text = value is IFormattable formattable ? formattable.ToString(null, culture) : value.ToString();
                string unit = unitOf(context);
                return unit.Length > 0 ? text + " " + unit : text;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// The text shown after a value of a property with this unit attribute; empty without one.
        /// </summary>
        public static string GetUnitSuffix(UnitAttribute unit)
        {
            return unit?.Description ?? string.Empty;
        }

        private static string unitOf(ITypeDescriptorContext context)
        {
            return GetUnitSuffix(context?.PropertyDescriptor?.Attributes[typeof(UnitAttribute)] as UnitAttribute);
        }
    }
}

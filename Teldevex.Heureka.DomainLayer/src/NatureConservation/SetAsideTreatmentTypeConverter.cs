/*
 * Restricts the drop-down choices for a TreatmentType property to None and Selection, and turns
 * typed text back into the enum. Because GetStandardValuesExclusive keeps its default of false,
 * values outside the list are not rejected by the list itself.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.NatureConservation
{
	using CommonForestModels;
    ///<summary>
    /// A custom class used to control the available treatment types for setAsides.
    ///</summary>
	public class SetAsideTreatmentTypeConverter : TypeConverter 
	{
		/// <summary>
		/// The collection is built once per converter instance, and every call returns that same
		/// instance.
		/// </summary>
		private readonly StandardValuesCollection _values = new StandardValuesCollection(new[]
		{ TreatmentType.None, TreatmentType.Selection});

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{ return _values; }

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{ return true; }

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if (sourceType == typeof (string) || sourceType == typeof (TreatmentType)) 
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value) 
		{
			var sValue = value as string;
			if (sValue != null)
			{
				TreatmentType enumValue;
                // TryParse matches names case-sensitively and also accepts numeric text. Text that
                // does not parse falls through to the base, which throws NotSupportedException.
                if (Enum.TryParse(sValue, out enumValue))
					return enumValue;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}

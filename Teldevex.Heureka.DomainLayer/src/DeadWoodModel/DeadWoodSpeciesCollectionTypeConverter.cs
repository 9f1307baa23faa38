/*
 * Converts text into dead-wood species settings: strings are accepted in addition to the base
 * converter's types, the text is parsed as a percentage, and the resulting fraction seeds a new
 * settings object, while unparsable text yields null.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.DeadWoodModel {
    class DeadWoodSpeciesCollectionTypeConverter : DefaultValueObjectConverter {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(String))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            Double area;
            if (PercentTypeConverter.PercentStringToFraction(value as string, out area))
                return new DeadWoodSpeciesCollectionSettings(area);
            else
                return null;
        }
    }
}

/*
 * Converts species-group codes to and from text, adding an "all" entry that is shown as a resource
 * string and maps to SpeciesGroupCode.Unknown. An attribute can narrow which groups a property
 * offers. GetStandardValues reads that attribute from the edited property and otherwise falls back
 * to the keys of SpeciesCollection.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels {
    public class SpeciesGroupAllConverter : ResourceEnumConverter {
        #region Constants

        /// <summary>
        /// Resource key whose text stands for Unknown in both directions, keeping display and
        /// parsing symmetric.
        /// </summary>
        private const string ResourceAllName = "SpeciesGroupCode_All";

        #endregion
        public SpeciesGroupAllConverter()
            : base(typeof(SpeciesGroupCode), Resources.ResourceManager) {
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            // Standard values are offered only for properties typed as SpeciesGroupCode; a null
            // context or descriptor gives false.
            return context?.PropertyDescriptor?.PropertyType == typeof(SpeciesGroupCode);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            var speciesGroups = SpeciesCollection.Keys;
            if (context?.PropertyDescriptor?.PropertyType == typeof(SpeciesGroupCode)) {
                var customAttr = context.PropertyDescriptor.Attributes[typeof(SpeciesGroupParamsAttribute)] as SpeciesGroupParamsAttribute;
                // An attribute built without arguments holds an empty array, which replaces the
                // default list and offers no groups.
                if (customAttr != null) speciesGroups = customAttr.Species;
            }
            return new TypeConverter.StandardValuesCollection(speciesGroups);
        }

        protected override string getValueText(CultureInfo culture, object value) {
            if (value is SpeciesGroupCode s) {
                if (s == SpeciesGroupCode.Unknown)
                    return ResourceManager.GetString(ResourceAllName);
            }
            return base.getValueText(culture, value);
        }

        protected override object getValue(CultureInfo culture, string text) {
            // Text equal to the "all" resource string maps back to Unknown before the base parser
            // sees it.
            if (text == ResourceManager.GetString(ResourceAllName))
                return SpeciesGroupCode.Unknown;
            return base.getValue(culture, text);
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SpeciesGroupParamsAttribute : Attribute {
        public SpeciesGroupCode[] Species { get; }

        public SpeciesGroupParamsAttribute() {
            Species = new SpeciesGroupCode[0];
        }

        public SpeciesGroupParamsAttribute(params SpeciesGroupCode[] species) {
            Species = species;
        }
    }
}

/*
 * Converts species collections to and from text for property grids and expands them into one child
 * property per species. ConvertFrom reads a single number and fills every species with it,
 * building a SpeciesCollection for double and a SpeciesIntCollection for int. ConvertTo and
 * GetProperties both use reflection to find the owning property from the context's instance,
 * unwrapping an ICustomTypeDescriptor first, and read its Species attributes. GetBrowsableSpecies
 * picks the species shown in the text form, and the percentage subclass reuses it to format values
 * as percentages. All of these need a context whose Instance and PropertyDescriptor are set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Displays each visible species value as a whole percentage joined by semicolons, for example
    /// 0.25 and 0.5 become "25%;50%".
    /// </summary>
    public class SpeciesCollectionPercentageConverter: SpeciesCollectionConverter<double>
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var obj = value as SpeciesCollectionBase<double>;
            // Values that are not double collections, and targets other than string, go to the
            // expandable base converter.
            if (obj == null || destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            return this.percentageString(obj, this.GetBrowsableSpecies(context));
        }

        public string percentageString (SpeciesCollectionBase<double> col, IList<SpeciesGroupCode> speciesGroups)
        {
            // Pattern 1 puts the percent sign right after the number with no space, as in "25%"
            // and "-25%".
            var format = new System.Globalization.NumberFormatInfo() { PercentPositivePattern = 1, PercentNegativePattern = 1 };
            // Values are written in the order of speciesGroups, so the browsable species order
            // decides the text order; P0 rounds each value to a whole percentage.
            return string.Join(";", speciesGroups.Select(k => string.Format(col[k].ToString("P0", format))));
        }
    }

    public class SpeciesCollectionConverter<T> : ExpandableObjectConverter where T : struct
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // String input is accepted only when T is double or int; any other T falls back to the
            // base converter.
            if (sourceType == typeof(string) && typeof(T) == typeof(double))
            {
                return true;
            }
            if (sourceType == typeof(string) && typeof(T) == typeof(int))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Decimal commas are turned into points before parsing, so "1,5" and "1.5" both read as
        /// 1.5. One number fills every species; text that does not parse gives null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text;
            if ((text = (value as string)) != null)
            {
                if (typeof(T) == typeof(double))
                {
                    text = text.Replace(",", ".");
                    double doubleValue;
                    // Parsing uses the invariant culture, so the culture argument passed in has no
                    // effect on how the number is read.
                    if (double.TryParse(text, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                    {
                        return new SpeciesCollection(doubleValue);
                    }
                }
                if (typeof(T) == typeof(int))
                {
                    int intValue;
                    if (int.TryParse(text, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out intValue))
                    {
                        return new SpeciesIntCollection(intValue);
                    }
                }
            }
            // Both non-string input and text that does not parse give null here, not an exception.
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var obj = value as SpeciesCollectionBase<T>;
            if (obj == null || destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            // The text form includes only the species that GetBrowsableSpecies returns.
            return obj.ToString(this.GetBrowsableSpecies(context));
        }

        /// <summary>
        /// Builds one child property per Species attribute on the owning property, sorted by
        /// descriptor name. The default value is passed only when AllSpecies is set or a default
        /// exists.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // The command manager is handed to each child descriptor and is null when the
            // environment service is not loaded.
            var cm = Teldevex.Heureka.BaseLayer.Services.ServiceManager.Instance.IsServiceLoaded<Teldevex.Heureka.BaseLayer.EnvironmentHandling.IEnvironmentService>() ? Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.EnvironmentHandling.IEnvironmentService>.Get().CommandManager : null;

            var contextInstance = context.Instance;
            ICustomTypeDescriptor descriptor = context.Instance as ICustomTypeDescriptor;
            if (descriptor != null)
            {
                // Property grids can wrap the real object; the owner is unwrapped so reflection
                // looks at the declaring type.
                contextInstance = descriptor.GetPropertyOwner(null);
            }
           
            // pi is null when the owner type has no public property with this name; the result is
            // then an empty collection.
            PropertyInfo pi = contextInstance.GetType().GetProperty(context.PropertyDescriptor.Name);

            List<PropertyDescriptor> attrs = new List<PropertyDescriptor>();
            var speciesAttributes = pi != null ? Attribute.GetCustomAttributes(pi, typeof (SpeciesAttribute)) : new Attribute[0];

            foreach (var attribute in speciesAttributes)
            {
                var sa = attribute as SpeciesAttribute;
                if (sa != null)
                {
                    // Only attributes with ShowAsPercentage get a percentage converter on their
                    // child property; the others get null.
                    TypeConverterAttribute percentConvertAttribute = sa.ShowAsPercentage ? new TypeConverterAttribute(typeof(Teldevex.Heureka.BaseLayer.ComponentModel.PercentTypeConverter)) : null;
                        // The cast to T? unboxes, so a non-null DefaultValue must hold exactly a
                        // T, for example a double for a double collection, or the cast throws.
                        attrs.Add(new SpeciesCollectionBase<T>.SpeciesPropertyDescriptor(sa.Species, (T?)(sa.AllSpecies || sa.DefaultValue!=null ? sa.DefaultValue : null), cm, percentConvertAttribute));
                }
            }
            var propertyArray = new string[attrs.Count];
            var descriptors = new PropertyDescriptorCollection(attrs.ToArray());
            for (int i = 0; i < attrs.Count; i++)
            {
                var speciesDescriptor = attrs[i];
                propertyArray[i] = speciesDescriptor.Name;
            }
            // Sorting with a name array orders properties as the array lists them, and the array
            // is filled in attribute order, so children appear in attribute order.
            return descriptors.Sort(propertyArray);
        }

        /// <summary>
        /// Returning true lets the grid show the collection as expandable, with GetProperties
        /// supplying the children.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        // Returns the species to show
        public virtual IList<SpeciesGroupCode> GetBrowsableSpecies(ITypeDescriptorContext context)
        {
            var contextInstance = context.Instance;
            ICustomTypeDescriptor descriptor = context.Instance as ICustomTypeDescriptor;
            if (descriptor != null)
            {
                // Same unwrapping as in GetProperties, so both methods read attributes from the
                // same declaring type.
                contextInstance = descriptor.GetPropertyOwner(null);
            }

            PropertyInfo pi = contextInstance.GetType().GetProperty(context.PropertyDescriptor.Name);

            Attribute[] speciesAttributes = new Attribute[0];

            if (pi != null)
                speciesAttributes = Attribute.GetCustomAttributes(pi, typeof(SpeciesAttribute));

            List<SpeciesGroupCode> speciesList = new List<SpeciesGroupCode>();
            // The full key list is used only when no Species attribute is found, including when pi
            // is null.
            if (speciesAttributes.Length == 0)
            {
                // Starts at index 1, so the first key is never listed when the property has no
                // Species attributes.
                for (int i = 1; i < SpeciesCollectionBase<T>.Keys.Length; i++)
                {
                    speciesList.Add(SpeciesCollectionBase<T>.Keys[i]);
                }
            }
            else
            {
                foreach (var attribute in speciesAttributes)
                {
                    var sa = attribute as SpeciesAttribute;
                    if (sa != null)
                    {
                        // Attributes with Browsable false are left out of the text form, but
                        // GetProperties still builds a child property for them.
                        if (sa.Browsable)
                        {
                            speciesList.Add(sa.Species);
                        }
                    }
                }
            }
            return speciesList;
        }

    }
}

/*
 * Builds the fixed dropdown choices for a property of enum type T: the base converter gets T and
 * the project's resource manager, and GetStandardValues offers every member of T unless the
 * property carries a FilterEnumParamsAttribute, whose values replace the list.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    /// <summary>
    /// Specialized version of the ResourceEnumConverter to provide custom TypeConverter for selected standard value lists
    /// that are controlled via custom attributes.
    /// </summary>
    /// <typeparam name="T">The type to be used to convert</typeparam>
    public class FilterEnumConverter<T> : ResourceEnumConverter
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public FilterEnumConverter() : base(typeof(T), Resources.ResourceManager) { }

        /// <inheritdoc />
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Returning true keeps the editor to the listed values only, so no free text can be
            // typed in.
            return true;
        }

        /// <inheritdoc />
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Only a property declared exactly as T gets a list; a null context or descriptor
            // compares null with typeof(T) and yields false.
            return context?.PropertyDescriptor?.PropertyType == typeof(T);
        }

        /// <summary>
        /// Returns a standard values list depending on the current context
        /// </summary>
        /// <param name="context">A TypeDescriptorContext, which can be used to extract additional information about the environment from which this converter is being invoked. 
        /// This may be a null reference (Nothing in Visual Basic), so you should always check. Also, properties on the context object may also return null.</param>
        /// <returns>A System.Collections.Generic.List`1 of typeparam T representing a standard set of valid values, or a null reference (Nothing in Visual Basic) 
        /// if the data type does not support a standard set of values.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Boxes each member of T into an object array, the same type as the marker's list used
            // below.
            Array tmp = Enum.GetValues(typeof(T));
            object[] values = new object[tmp.Length];
            for (var idx = 0; idx < values.Length; idx++)
            {
                values[idx] = tmp.GetValue(idx);
            }

            if (context?.PropertyDescriptor?.PropertyType == typeof(T))
            {
                if(context != null && context.PropertyDescriptor.Attributes[typeof(FilterEnumParamsAttribute)] is FilterEnumParamsAttribute attr)
                {
                    // The marker's values replace the full list unchanged; an enum with members A,
                    // B, C marked with A and C offers only A and C.
                    values = attr.ValuesToInclude;
                }
            }

            return new StandardValuesCollection((ICollection)values);
        }       
    }
}

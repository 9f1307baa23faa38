/*
 * Marks a property with the enum values that FilterEnumConverter should offer for it; the
 * converter reads ValuesToInclude and uses it in place of the full member list.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    /// <summary>
    /// An attribute that allows us to customize the standard value lists produced by the TypeConverter in GetStandardValues() 
    /// and GetStandardValuesSupported() within a certain context.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FilterEnumParamsAttribute : Attribute
    {
        /// <summary>
        /// The filtered values to be used by the TypeConverter
        /// </summary>
        public object[] ValuesToInclude { get; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public FilterEnumParamsAttribute()
        {
            // With no arguments the list is empty, so the converter offers no choices at all.
            ValuesToInclude = new object[0];
        }

        /// <summary>
        /// Explicit value constructor
        /// </summary>
        /// <param name="values">An array of values to be used when displaying the property with a designer (e.g. property grid)</param>
        public FilterEnumParamsAttribute(params object[] values)
        {
            // The values are stored as given, without checking that they belong to the property's
            // enum.
            ValuesToInclude = values;
        }
    }

}

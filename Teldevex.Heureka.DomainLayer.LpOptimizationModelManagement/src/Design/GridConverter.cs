using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design
{
    /// <summary>
    /// Shows model items, definitions and index lists in one grid cell: a model item by its name,
    /// a list of indices as "i, j", anything else by its own text.
    /// </summary>
    public class GridConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            if (value is ModelItem item)
            {
                return item.Name;
            }
            if (value is IEnumerable list && !(value is string))
            {
                return string.Join(", ", list.Cast<object>());
            }
            return value == null ? string.Empty : value.ToString();
        }
    }
}

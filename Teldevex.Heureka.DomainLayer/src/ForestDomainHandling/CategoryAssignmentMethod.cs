/*
 * Two ways to assign categories, Default (0) or FromFile (1), with a custom TypeConverter attached
 * for conversion.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
        [TypeConverter(typeof(CategoryAssignmentMethodConverter))]
        public enum CategoryAssignmentMethod
        {
            Default = 0, 
            FromFile = 1
        }
}

/*
 * Sort key for a property in a grid. PropertySorter shows lower values first, and ControlTable
 * places plugin settings at their selector's value plus one.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        private Int32 _order;

        public PropertyOrderAttribute(Int32 order)
        {
            _order = order;
        }

        public Int32 Order
        {
            get { return _order; }
        }
    }
}

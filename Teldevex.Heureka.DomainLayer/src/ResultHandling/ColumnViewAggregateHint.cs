/*
 * Marks a property with one AggregateHint value, which is set through the constructor and can be
 * read or replaced later through AggregateSetting.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnViewAggregateHint : Attribute
    {
        private AggregateHint _setting;
        public AggregateHint AggregateSetting
        {
            get { return _setting; }
            set { _setting = value; }
        }

        public ColumnViewAggregateHint(AggregateHint hint)
        {
            _setting = hint;
        }
    }
}

/*
 * A result variable aggregated over periods (sum or average, optionally weighted) on the results
 * that meet conditions: the groups of ConditionProperties are joined by "or", the properties of a
 * group by "and", as in AreaPeriodAggregate. SpeciesSum filters each period's values through the
 * report's global conditions and the column's own. Serialized as SimplePeriodAggregate followed by
 * the group count and each group's size and properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [Serializable]
    public class ConditionalPeriodAggregate : SimplePeriodAggregate, IConditionalPeriodAggregate
    {
        /// <summary>
        /// Outer list holds the groups, joined by "or"; each inner list holds properties joined by
        /// "and". An empty outer list means no conditions apply.
        /// </summary>
        private IList<IList<ConditionProperty>> _conditionProperties = new List<IList<ConditionProperty>>();

        public ConditionalPeriodAggregate(ResultProperty resultProperty, AggregateType aggregateType, AreaType areaType,
            IList<IList<ConditionProperty>> conditionProperties)
            : this(resultProperty, aggregateType, areaType, conditionProperties, null, string.Empty)
        {
        }

        /// <summary>
        /// The outer list is rebuilt here, but each group list is stored as passed in, so the
        /// caller and this aggregate share the same group instances.
        /// </summary>
        public ConditionalPeriodAggregate(ResultProperty resultProperty, AggregateType aggregateType, AreaType areaType,
            IList<IList<ConditionProperty>> conditionProperties, ResultProperty avgWeightProperty, string userDefinedColumnAlias)
            : base(resultProperty, aggregateType, areaType, avgWeightProperty, false)
        {
            // A null argument leaves the aggregate with no condition groups, the same as passing
            // an empty list.
            if (conditionProperties != null)
            {
                foreach (var group in conditionProperties)
                {
                    _conditionProperties.Add(group);
                }
            }
            UserDefinedColumnAlias = userDefinedColumnAlias;
        }

        private ConditionalPeriodAggregate(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Returns a fresh outer list, so callers cannot add or remove groups, though the group
        /// lists inside are still the stored ones.
        /// </summary>
        public IList<IList<ConditionProperty>> ConditionProperties => new List<IList<ConditionProperty>>(_conditionProperties);

        /// <summary>
        /// The report's global conditions; none while the aggregate belongs to no report.
        /// </summary>
        public IList<IList<ConditionProperty>> GlobalConditions => ReportDefinition?.GlobalConditions ?? new List<IList<ConditionProperty>>();

        public string ConditionsToString()
        {
            // For groups [[A, B], [C]] this gives "A and B or C", using each property's short
            // form. No groups gives an empty string.
            return string.Join(" or ", _conditionProperties.Select(group => string.Join(" and ", group.Select(p => p.ToStringShort()))));
        }

        public override string ToString()
        {
            string str = base.ToString();
            // The "Where" part is added only if at least one group has a property, so a list of
            // empty groups does not produce a dangling "Where".
            if (_conditionProperties.Any(group => group.Count > 0))
            {
                str += " Where " + ConditionsToString();
            }
            return str;
        }

        public override object Clone()
        {
            var simple = (SimplePeriodAggregate)base.Clone();
            // Each group is copied into a new list, so adding or removing properties in the
            // clone's groups leaves the original's groups unchanged.
            return new ConditionalPeriodAggregate(simple.ResultProperty, AggregateType, AreaType,
                _conditionProperties.Select(group => (IList<ConditionProperty>)new List<ConditionProperty>(group)).ToList(),
                simple.AvgWeightProperty, UserDefinedColumnAlias)
            {
                // These two values are set after construction because neither constructor takes
                // them.
                IncludeOnlyProductiveArea = IncludeOnlyProductiveArea,
                DecimalCount = DecimalCount
            };
        }

        protected internal override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            // Writes the group count first, then each group's size followed by its properties.
            // ReadSerializationData reads the values back in exactly this order.
            sw.Write(_conditionProperties.Count);
            foreach (var group in _conditionProperties)
            {
                sw.Write(group.Count);
                foreach (ConditionProperty property in group)
                {
                    sw.WriteObject(property);
                }
            }
        }

        protected internal override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            // The list is replaced rather than appended to, so any groups held before reading are
            // dropped.
            _conditionProperties = new List<IList<ConditionProperty>>();
            // Each count read says how many items follow. A count of zero or less reads no items.
            for (int groups = sr.ReadInt32(); groups > 0; groups--)
            {
                var group = new List<ConditionProperty>();
                for (int count = sr.ReadInt32(); count > 0; count--)
                {
                    group.Add((ConditionProperty)sr.ReadObject());
                }
                _conditionProperties.Add(group);
            }
        }
    }
}

/*
 * Defines a result column that sums area per period, optionally restricted by conditions.
 * Conditions are stored as a list of groups: properties within a group are joined by "and", and
 * the groups are joined by "or". The column name is always "Area", unless the user supplied an
 * alias, with the ordinal number optionally appended. Values are produced per period from the
 * period results, using weights as area values, with the report's global conditions added to the
 * column's own. Serialization writes the group count, then each group's size and properties.
 * Reading accepts older layouts and drops unusable conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [Serializable]
    public class AreaPeriodAggregate : PeriodAggregate, IConditionalPeriodAggregate
    {
        /// <summary>
        /// The outer list holds groups joined by "or"; each inner list holds properties joined by
        /// "and". An empty outer list means no restriction.
        /// </summary>
        private IList<IList<ConditionProperty>> _conditionProperties = new List<IList<ConditionProperty>>();
        private string _controlCategoryAlias;

        /// <summary>
        /// Constructor initializes instances of <see cref="AreaPeriodAggregate"/>.
        /// </summary>
        public AreaPeriodAggregate(AreaType areaType, IList<IList<ConditionProperty>> conditionProperties)
            : base(AggregateType.AreaSum, areaType)
        {
            // A null condition list is accepted and leaves the aggregate unrestricted.
            if (conditionProperties != null)
            {
                _conditionProperties.AddRange(conditionProperties);
            }
        }

        /// <summary>
        /// Constructor initializes instances of <see cref="AreaPeriodAggregate"/>.
        /// </summary>
        public AreaPeriodAggregate(AreaType areaType, IList<IList<ConditionProperty>> conditionProperties, string userDefinedColumnAlias)
            : base(AggregateType.AreaSum, areaType)
        {
            if (conditionProperties != null)
            {
                _conditionProperties.AddRange(conditionProperties);
            }
            // A non-null alias is required: GetColumnNameAlias reads its Length.
            UserDefinedColumnAlias = userDefinedColumnAlias;
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        private AreaPeriodAggregate(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

#region Base class overrides

        public override string ToString()
        {
            string str = "Area";
            // Example: one group of two properties gives "Area Where a and b".
            if (_conditionProperties.Count > 0)
            {
                str += " Where " + this.ConditionsToString();
            }
            return str;
        }

        public override string GetColumnDisplayName(ResultReader resultReader)
        {
            return "Area";
        }

        public override string GetColumnName(ResultReader resultReader)
        {
            return "Area";
        }

        public override string GetColumnNameAlias(ResultReader resultReader)
        {
            return GetColumnNameAlias(resultReader, true);
        }

        public override string GetColumnNameAlias(ResultReader resultReader, bool includeOrdinalNumber)
        {
            // An empty alias falls back to "Area". With OrdinalNumber 2 and includeOrdinalNumber
            // true, the result is "Area2".
            string alias = UserDefinedColumnAlias.Length > 0 
                ? UserDefinedColumnAlias 
                : GetColumnName(resultReader);
            if (includeOrdinalNumber)
            {
                if (OrdinalNumber.HasValue)
                {
                    alias += OrdinalNumber.Value.ToString();
                }
            }
            return alias;
        }

        public override List<object> GetValuePerPeriod(IEnumerable<(ResultEntity result, float proportion)> data, bool includeProportion, out IList<double> years)
        {
            years = new List<double>();
            var retVal = new List<object>();
            SpeciesGroupCode?[] speciesGroups = new SpeciesGroupCode?[] { null };
            // The single null species group asks for results without splitting by species group.
            var periodResults = GetAllPeriodResults(data, speciesGroups, null, includeProportion);
            //Add the global conditions to the allConditions

            List<IList<ConditionProperty>> allConditions =
                    ConditionProperties.Concat(ReportDefinition.GlobalConditions).ToList();

            // allConditions joins this column's groups with the report's global groups, and each
            // period's sum is filtered by both.
            foreach (var periodResult in periodResults)
            {
                // The year is taken from the first entry of each period's results, so every period
                // result must be non-empty.
                years.Add(periodResult.Value.First().Year.ToDouble());
                //each element is the result for one period, the area values are taken from the weights
                retVal.Add(SpeciesSum(periodResult, pr => pr.Weights.Cast<object>().ToArray(), allConditions));
            }
            return retVal;
        }
        #endregion

        #region ISerializable overrides

        protected internal override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            _conditionProperties = new List<IList<ConditionProperty>>();
            // Defaults for older layouts: before version 4 exactly one condition group is read,
            // and for version 1 or lower that group holds exactly one property.
            int conditionCount = 1;
            int count = 1;
            if (this.SerializationVersion >= 4)
            {
                conditionCount = sr.ReadInt32();
            }

            while (conditionCount > 0)
            {
                // From version 2 on, each group is preceded by its size. The loop below counts
                // this value down to 0.
                if (this.SerializationVersion > 1)
                {
                    count = sr.ReadInt32();
                }
                List<ConditionProperty> cProps = new List<ConditionProperty>();
                for (; count > 0; count--)
                {
                    ConditionProperty cProp = (ConditionProperty)sr.ReadObject();
                    // A variable expression whose property is missing is dropped, so a group can
                    // come back shorter or empty.
                    if (cProp.ExpressionType != ExpressionType.Variable || 
                        (cProp.ExpressionProperty != null && cProp.ExpressionProperty.Property != null))
                    {
                        cProps.Add(cProp);
                        //check for use of obsolete result properties 
                        foreach (var property in cProp.Properties.Where(property => property.TreatmentUnitResultType == TreatmentUnitResultType.After))
                        {
                            if (!property.TreatmentUnitResult.IncludeAfterInAllApplications)
                            {
                                // Marks the aggregate when a kept condition refers to an
                                // after-treatment result that is not included in all applications.
                                // The condition itself is still kept.
                                ContainsAfterResultsThatAreNoLongerSupported = true;
                            }
                        }
                    }
                }
                _conditionProperties.Add(cProps);
                conditionCount--;
            }
        }

        protected internal override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            // The layout is the group count, then for each group its size followed by its
            // properties. This matches what the reader expects from version 4 on.
            sw.Write(_conditionProperties.Count);
            foreach (var c in _conditionProperties)
            {
                sw.Write(c.Count);
                foreach (ConditionProperty prop in c)
                {
                    sw.WriteObject(prop);
                }
            }
        }

        #endregion

        #region IResultAggregate Members

        public override string GetUnit()
        {
            // Looks up the unit of the treatment unit's Area property when AreaType is Area, and
            // of AreaFactor otherwise.
            String unitName = this.AreaType == AreaType.ActualArea ? "Area" : "AreaFactor";

            ResultProperty resultProperty = ResultProperty.CreateResultProperty(typeof(TreatmentUnit), unitName);
            return resultProperty.Unit;
        }

#endregion
        #region IConditionalPeriodAggregate

        public IList<IList<ConditionProperty>> ConditionProperties
        {
            get
            {
                // Returns a new outer list, but the inner group lists are shared, so changing a
                // group changes this aggregate.
                return new List<IList<ConditionProperty>>(_conditionProperties.ToArray());
            }
        }

        /// <summary>
        /// Extra global conditions that may be set for species groups
        /// </summary>
        public IList<IList<ConditionProperty>> GlobalConditions { get { return this.ReportDefinition.GlobalConditions; } }
        public string ConditionsToString()
        {
            // Example: groups [a, b] and [c] produce "a and b or c", with each property written by
            // ToStringShort.
            StringBuilder buffyBuffy = new StringBuilder();
            //each element is a collection of and expressions that are ORed in the Data Selection
            for (int i = 0; i < _conditionProperties.Count; i++)
            {
                //the and property sets are separated using or expressions
                if (i > 0)
                {
                    buffyBuffy.Append(" or ");
                }
                //the collection below is the collection of and expressions
                var andProperties = _conditionProperties[i];
                for (int j = 0; j < andProperties.Count; j++)
                {
                    //if this property string is not the first one add and expression
                    //between the last string and this one
                    if (j > 0)
                    {
                        buffyBuffy.Append(" and ");
                    }
                    //append the propertystring
                    buffyBuffy.Append(andProperties[j].ToStringShort());
                }
            }
            return buffyBuffy.ToString();
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            List<IList<ConditionProperty>> cond = new List<IList<ConditionProperty>>();
            foreach (var c in _conditionProperties)
            {
                // Each group is copied into a new list, so the clone's groups can change without
                // affecting this instance. The property objects themselves are shared.
                cond.Add(new List<ConditionProperty>(c));
            }
            return new AreaPeriodAggregate(this.AreaType, cond)
            {
                UserDefinedColumnAlias = this.UserDefinedColumnAlias
            };
        }

#endregion
    }
}

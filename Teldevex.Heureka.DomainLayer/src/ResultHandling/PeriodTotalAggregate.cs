/*
 * Computes one number over the rows of a single period aggregate's select statement, such as their
 * maximum or average. GetTotal asks the reader for the period select statement, optionally
 * restricts it to the given periods, wraps it as a derived table and runs an outer SUM, MIN, MAX
 * or AVG through the reader's scalar query. Serialization stores the outer aggregate type and the
 * wrapped period aggregate, and upgrades older period aggregates on load.
 */
#region

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

#endregion

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [Serializable]
    public class PeriodTotalAggregate : TotalAggregate, ISerializable
    {
        private PeriodAggregate _periodAggregate;
        private AggregateType _aggregateType;

        public PeriodTotalAggregate(PeriodAggregate periodAggregate, AggregateType aggregateType)
        {
            if (periodAggregate == null)
            {
                throw new ArgumentNullException("periodAggregate");
            }

            // Only Sum, Min, Max and the two averages are accepted. Both averages become plain AVG
            // in aggregationString, so AvgOverAll and AvgOverSubset give the same result here.
            if (aggregateType != AggregateType.Max && aggregateType != AggregateType.AvgOverSubset &&
                aggregateType != AggregateType.Min && aggregateType != AggregateType.Sum && aggregateType != AggregateType.AvgOverAll)
            {
                throw new ArgumentOutOfRangeException("aggregateType");
            }

            _periodAggregate = periodAggregate;
            _aggregateType = aggregateType;
        }

        public override double? GetTotal(ResultReader reader, out IList<PeriodAggregate> excludedAggregates)
        {
            // Passing null periods means no period filter is applied.
            return GetTotal(reader, null, out excludedAggregates);
        }

        public override double? GetTotal(ResultReader reader, IList<int> periods, out IList<PeriodAggregate> excludedAggregates)
        {
            // Create the inner select-statement that must exclude periods!
            var selectStatement = reader.GetPeriodTotalSelectStatement(new[] { _periodAggregate }, out excludedAggregates);

            // Remove any order by. This parameter is not valid for nested selects
            selectStatement.ClearOrderBy();

            // Example: periods 1, 3, 5 add the condition "[RESULT].[PERIOD] IN (1, 3, 5)". A null
            // or empty list leaves every period in.
            if (periods != null && periods.Count > 0)
            {
                var searchInSql = "";
                for (int i = 0; i < periods.Count; i++)
                {
                    searchInSql += periods[i];
                    if (i < periods.Count - 1)
                    {
                        searchInSql += ", ";

                    }
                }

                selectStatement.AddSearchCondition(new StringSqlExpression("[RESULT].[PERIOD] IN (" + searchInSql + ")"));
            }

            // Create an alias for the inner select-statement
            var derivedTableName = "DERIVED_" + selectStatement.FromTable;

            // Create the outer aggregation-select statement
            var returnValue = new StringBuilder();
            
            // If the reader excluded the aggregate, 0.0 is returned without a query, and
            // excludedAggregates still reports the exclusion to the caller.
            if (excludedAggregates.Count == 0)
            {
                // The outer function is applied to the aggregate's column alias in the inner
                // statement, for example SELECT MAX([alias]) FROM (inner) AS [DERIVED_table].
                returnValue.Append("SELECT ").Append(aggregationString(_aggregateType)).Append("([").Append(_periodAggregate.GetColumnNameAlias(reader)).Append("])").AppendLine()
                            .Append("FROM (").AppendLine()
                            .Append(selectStatement.GenerateSql()).Append(") AS [").Append(derivedTableName).Append("]");
            }
            else
            {
                return 0.0;
            }
            
            // DBNull, from no rows or only NULL values, becomes null. Any other value is unboxed
            // straight to double, so the query must return a double or the cast throws
            // InvalidCastException.
            var scalarReturn = reader.GetScalar(returnValue.ToString());
            if (scalarReturn is DBNull)
            {
                return null;
            }

            return (double)scalarReturn;
        }

        private string aggregationString(AggregateType type)
        {
            switch (type)
            {
                case AggregateType.Sum:
                    return "SUM";
                case AggregateType.Min:
                    return "MIN";
                case AggregateType.Max:
                    return "MAX";
                case AggregateType.AvgOverSubset:
                    return "AVG";
                case AggregateType.AvgOverAll:
                    return "AVG";
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        #region Serialization

        /// <summary>
        /// Only version 1 is accepted. The period aggregate read back goes through
        /// ConvertToMultiConditional, so data from before version 2 arrives in the newer form.
        /// </summary>
        private PeriodTotalAggregate(SerializationInfo info, StreamingContext context)
        {
            var version = info.GetInt32("Version");
            if (version != 1)
            {
                throw new InvalidOperationException("Unexpected version of PeriodTotalAggregate");
            }

            using (var sr = SerializationReader.GetReader(info))
            {
                _aggregateType = (AggregateType)sr.ReadInt32();
                _periodAggregate = (PeriodAggregate)sr.ReadObject();
                _periodAggregate = PeriodAggregate.ConvertToMultiConditional(_periodAggregate);
            }
        }

        public PeriodAggregate PeriodAggregate
        {
            get { return _periodAggregate; }
        }

        public AggregateType AggregateType
        {
            get { return _aggregateType; }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the aggregate type and then the period aggregate, the same order the
            // deserializing constructor reads them.
            info.AddValue("Version", 1);
            using (var sw = SerializationWriter.GetWriter())
            {
                sw.Write((int)_aggregateType);
                sw.WriteObject(_periodAggregate);
                sw.AddToInfo(info);
            }
        }

        #endregion

        /// <summary>
        /// A total keeps the unit of the aggregate it wraps, since SUM, MIN, MAX and AVG do not
        /// change units.
        /// </summary>
        public override string GetUnit()
        {
            return _periodAggregate.GetUnit();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Aggregator that calculates the sum of area or area factor.
    /// </summary>
    [Serializable]
    public class AreaPeriodAggregate : PeriodAggregate
        , IConditionalPeriodAggregate
    {
        private IList<IList<ConditionProperty>> _conditionProperties = new List<IList<ConditionProperty>>();
        private string _controlCategoryAlias;

        /// <summary>
        /// Constructor that initializes the aggregation for a specific area type (gross or net) and with a collection
        /// of conditions on which to filter the data. See conditionProperties parameter for a description of how
        /// the conditions are used together.
        /// </summary>
        /// <param name="areaType">Area type (gross or net) to aggregate.</param>
        /// <param name="conditionProperties">
        /// Collection of conjunctive lists of conditions to filter the data. Conditions in each list are separated by
        /// the AND operator and there lists of conditions in the collection are separated by the OR operator. I.e.
        /// ((condition1 AND condition2) OR (condition3 AND condition4)).
        /// </param>
        public AreaPeriodAggregate(AreaType areaType
            , IList<IList<ConditionProperty>> conditionProperties)
            : base(AggregateType.AreaSum, areaType)
        {
            // A null collection leaves the aggregate with no condition groups, so it sums over all
            // rows that pass the report-wide conditions.
            if (conditionProperties != null)
            {
                // The outer list is copied but the inner lists are shared with the caller, so
                // later edits to an inner list show up here.
                _conditionProperties.AddRange(conditionProperties);
            }
        }

        /// <summary>
        /// Constructor that initializes the aggregation for a specific area type (gross or net) and with a collection
        /// of conditions on which to filter the data. See conditionProperties parameter for a description of how
        /// the conditions are used together.
        /// </summary>
        /// <param name="areaType">Area type (gross or net) to aggregate.</param>
        /// <param name="conditionProperties">
        /// Collection of conjunctive lists of conditions to filter the data. Conditions in each list are separated by
        /// the AND operator and there lists of conditions in the collection are separated by the OR operator. I.e.
        /// ((condition1 AND condition2) OR (condition3 AND condition4)).
        /// </param>
        /// <param name="userDefinedColumnAlias">User-defined name of the result column.</param>
        public AreaPeriodAggregate(AreaType areaType
            , IList<IList<ConditionProperty>> conditionProperties
            , string userDefinedColumnAlias)
            : base(AggregateType.AreaSum, areaType)
        {
            if (conditionProperties != null)
            {
                _conditionProperties.AddRange(conditionProperties);
            }

            UserDefinedColumnAlias = userDefinedColumnAlias;
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        AreaPeriodAggregate(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }

        #region Object Overrides

        /// <inheritdoc />
        public override string ToString()
        {
            string toString = "Area";

            if (_conditionProperties.Count > 0)
            {
                toString += " Where " + ConditionsToString();
            }

            return toString;
        }

        #endregion

        #region Abstract Overrides

        /// <inheritdoc />
        public override string GetColumnDisplayName(ResultReader resultReader)
        {
            return "Area";
        }

        /// <inheritdoc />
        public override string GetColumnName(ResultReader resultReader)
        {
            return "Area";
        }

        /// <inheritdoc />
        public override string GetColumnNameAlias(ResultReader resultReader)
        {
            return GetColumnNameAlias(resultReader, true);
        }

        /// <inheritdoc />
        public override string GetColumnNameAlias(ResultReader resultReader, bool includeOrdinalNumber)
        {
            // UserDefinedColumnAlias must not be null here; an empty alias falls back to the
            // column name "Area".
            string columnNameAlias = UserDefinedColumnAlias.Length > 0 ? UserDefinedColumnAlias : GetColumnName(resultReader);
            if (includeOrdinalNumber)
            {
                if (OrdinalNumber.HasValue)
                {
                    // The ordinal keeps aliases apart when several area columns share a name, e.g.
                    // "Area" with ordinal 2 gives "Area2".
                    columnNameAlias += OrdinalNumber.Value;
                }
            }
            return columnNameAlias;
        }


        /// <inheritdoc />
        public override void AddToSelectStatment(ResultReader resultReader, SelectStatement selectStatement
            , ICollection<string> selectedProperties = null)
        {
            string selectColumn = GetColumnName(resultReader);
            string selectColumnAlias = GetColumnNameAlias(resultReader);
            string uniqueTableName = GetUniqueTableName(selectStatement, selectColumn);
            string columnString = $"[{uniqueTableName}].[{selectColumn}]";

            var expressionString = new StringBuilder();
            expressionString.Append("SUM(").Append(columnString);

            // With a proportion column, each row's area is scaled before summing, giving SUM(area
            // * proportion) rather than the plain area.
            if (resultReader.ProportionColumn != null)
            {
                expressionString.Append(" * ").Append(resultReader.ProportionColumn);
            }

            expressionString.Append(") AS [").Append(selectColumnAlias).Append("]");
            selectStatement.AddSelectItem(new StringSqlExpression(expressionString.ToString()));

            // The inner query yields one row per main key with MAX of the area. A key matched by
            // several joined condition rows still adds its area only once to the outer SUM.
            SelectStatement areaSelectStatement = new SelectStatement(resultReader.MainTable);
            areaSelectStatement.AddSelectItem(new StringSqlExpression("{0}.{1}"
                    , resultReader.MainTable, resultReader.MainKeyColumn));

            var areaExpression = GetAreaExpression(resultReader, false);
            areaSelectStatement.AddSelectItem(new StringSqlExpression("MAX({0}) AS [{1}]", areaExpression
                , selectColumn));

            areaSelectStatement.AddJoin(resultReader.TreatmentUnitJoin);
            // TREATMENTUNIT is already joined through TreatmentUnitJoin, so it is marked as used
            // to keep it from being joined a second time.
            List<string> usedTables = new List<string> { "TREATMENTUNIT" }; // Since the treatmentUnit joins is already handled by resultReader.

            IList<IList<ConditionProperty>> globalConditions = new List<IList<ConditionProperty>>();
            if (ReportDefinition != null && ReportDefinition.GlobalConditions != null)
            {
                globalConditions = ReportDefinition.GlobalConditions;
            }
            // Own and global groups are walked together so every table that any condition refers
            // to is joined before a condition is written.
            foreach (List<ConditionProperty> conditionProperties in
                    _conditionProperties.Concat(globalConditions).Select(vlist => new List<ConditionProperty>(vlist)).ToList())
            {
                foreach (ConditionProperty conditionProperty in conditionProperties)
                {
                    HashSet<string> tables = new HashSet<string>();

                    // Add declaring tables
                    foreach (Type type in conditionProperty.DeclaringTypes)
                    {
                        string tableName = resultReader.GetTableName(type);
                        tables.Add(tableName);
                    }
                    // Add variable tables
                    if (conditionProperty.ExpressionType == ExpressionType.Variable)
                    {
                        string tableName = resultReader.GetTableName(conditionProperty.ExpressionProperty.Property.DeclaringType);
                        tables.Add(tableName);
                    }


                    foreach (string usedTable in tables)
                    {
                        // usedTables makes sure each table is joined at most once, even when
                        // several conditions or groups refer to it.
                        if (usedTable != "TREATMENTUNIT" && !usedTables.Contains(usedTable))
                        {
                            // Add join on the relations between tables.
                            foreach (Type declaringType in conditionProperty.DeclaringTypes)
                            {
                                // Site and stand object tables are joined to RESULT on both
                                // SimulationGuid and TreatmentUnitGuid rather than through the
                                // general join expression.
                                if (declaringType == typeof(SiteData) || declaringType == typeof(StandObjectData))
                                {
                                    StringSqlExpression aggregatorJoinExpression = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}] AND [{0}].[{3}] = [{1}].[{3}]"
                                        , "RESULT", usedTable, "SimulationGuid", "TreatmentUnitGuid");
                                    areaSelectStatement.AddJoin(new JoinedTable(usedTable, SqlJoinType.Normal, aggregatorJoinExpression));
                                }
                                else
                                {
                                    areaSelectStatement.AddJoin(new JoinedTable(usedTable, SqlJoinType.Normal
                                        , PeriodAggregate.GetJoinExpression(usedTable, resultReader)));
                                }
                            }
                            usedTables.Add(usedTable);
                        }
                    }
                }
            }

            // Must process all search condition before the global ones to make sure all
            // necessary tables has been added also for the global conditions (with or separator).
            // And must have the where clause of the query before the global conditions.
            foreach (IList<ConditionProperty> list in _conditionProperties)
            {
                foreach (ConditionProperty conditionProperty in list)
                {
                    areaSelectStatement.AddSearchCondition(new ResultReaderConditionVisitor(resultReader, conditionProperty));
                }
                // The separator is added after every group, including the last one.
                areaSelectStatement.BreakSearchConditionWithOrSeparator();
            }
            // Global conditions go into their own clause, which has its own OR separators, so
            // report-wide filters stay apart from the aggregate's groups.
            foreach (IList<ConditionProperty> list in globalConditions)
            {
                foreach (ConditionProperty conditionProperty in list)
                {
                    areaSelectStatement.AddGlobalCondition(new ResultReaderConditionVisitor(resultReader, conditionProperty));
                }
                areaSelectStatement.BreakGlobalConditionWithOrSeparator();
            }

            areaSelectStatement.AddGroupByItem(new StringSqlExpression("{0}.{1}", resultReader.MainTable
                , resultReader.MainKeyColumn));

            // The derived table is joined back to the main table on the main key, so each outer
            // row picks up its per-key area.
            StringSqlExpression joinSqlExpression = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}]"
                , uniqueTableName, resultReader.MainTable, resultReader.MainKeyColumn);

            selectStatement.AddJoin(new JoinedTable(areaSelectStatement, uniqueTableName
                , SqlJoinType.Normal, joinSqlExpression));
        }


        /// <inheritdoc />
        protected internal override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);

            _conditionProperties = new List<IList<ConditionProperty>>();
            // Data older than version 4 holds exactly one group, and data from version 1 holds
            // exactly one condition. The defaults of 1 cover both cases.
            int noOfConditionPropertiesLists = 1;
            int noOfConditionPropertisInList = 1;

            if (SerializationVersion >= 4)
            {
                noOfConditionPropertiesLists = sr.ReadInt32();
            }

            while (noOfConditionPropertiesLists > 0)
            {
                if (SerializationVersion > 1)
                {
                    noOfConditionPropertisInList = sr.ReadInt32();
                }

                List<ConditionProperty> list = new List<ConditionProperty>();
                while (noOfConditionPropertisInList > 0)
                {
                    ConditionProperty conditionProperty = (ConditionProperty)sr.ReadObject();
                    // A variable condition whose property can no longer be resolved is dropped
                    // while reading, but the read still counts it so the stream stays in step.
                    if (
                        !(conditionProperty.ExpressionType == ExpressionType.Variable &&
                          (conditionProperty.ExpressionProperty == null || conditionProperty.ExpressionProperty.Property == null)))
                    {
                        list.Add(conditionProperty);

                        // The flag is only set here, so once one loaded condition sets it, it
                        // stays set for this instance.
                        if (
                            conditionProperty.Properties.Where(
                                property =>
                                    property.TreatmentUnitResultType == TreatmentUnitResultType.After).Any(
                                        property => !property.TreatmentUnitResult.IncludeAfterInAllApplications))
                        {
                            // If any condition is using the Afters and the TreatmentUnitResult includes stand charateristics
                            // then this aggregator contains after results that are no longer supported since there
                            // might be values in the after results for stand charateristics where there should be none.
                            // This only applies when the simulation has more than one application.
                            ContainsAfterResultsThatAreNoLongerSupported = true;
                        }
                    }
                    noOfConditionPropertisInList--;
                }

                // A group whose conditions were all dropped is still added as an empty list.
                _conditionProperties.Add(list);
                noOfConditionPropertiesLists--;
            }
        }

        /// <inheritdoc />
        protected internal override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            // The writer always emits the group count and each group's count, which is the format
            // version 4 and later reads back.
            sw.Write(_conditionProperties.Count);
            foreach (IList<ConditionProperty> list in _conditionProperties)
            {
                sw.Write(list.Count);
                foreach (ConditionProperty conditionProperty in list)
                {
                    sw.WriteObject(conditionProperty);
                }
            }
        }

        /// <inheritdoc />
        public override string GetUnit()
        {
            // Net area takes its unit from the Area property. Every other area type uses the unit
            // of AreaFactor.
            string propertyName = AreaType == AreaType.Net ? "Area" : "AreaFactor";
            return ResultProperty.CreateResultProperty(typeof(TreatmentUnit), propertyName).Unit;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the conditions used for filter the data on which the aggregation will be performe.
        /// Conditions in each list are separated by the AND operator and there lists of conditions
        /// in the collection are separated by the OR operator.
        /// I.e. ((condition1 AND condition2) OR (condition3 AND condition4)).</summary>
        public IList<IList<ConditionProperty>> ConditionProperties
        {
            // Returns a new outer list, but the inner lists are the same objects the aggregate
            // holds.
            get { return new List<IList<ConditionProperty>>(_conditionProperties.ToArray()); }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Gets the conditions on which the data is filtered as a printable string.
        /// Conditions in each list are separated by the AND operator and there lists of conditions
        /// in the collection are separated by the OR operator.
        /// I.e. ((condition1 AND condition2) OR (condition3 AND condition4)).</summary>
        /// <returns>The conditions on which the data is filtered as a printable string.</returns>
        public string ConditionsToString()
        {
            StringBuilder conditionsString = new StringBuilder();
            for (int i = 0; i < _conditionProperties.Count; i++)
            {
                if (i > 0)
                {
                    // The separators are kept in English so the text reads the same whatever the
                    // UI language.
                    conditionsString.Append(" or "); // This should not be translated.
                }

                IList<ConditionProperty> conditionsList = _conditionProperties[i];
                for (int j = 0; j < conditionsList.Count; j++)
                {
                    if (j > 0)
                    {
                        conditionsString.Append(" and "); // This should not be translated.
                    }
                    conditionsString.Append(conditionsList[j].ToStringShort());
                }
            }
            return conditionsString.ToString();
        }

        /// <inheritdoc />
        public override object Clone()
        {
            // Each inner list is copied so the clone's groups can change without touching the
            // original. The conditions themselves stay shared.
            List<IList<ConditionProperty>> globalConditionsToCopy = new List<IList<ConditionProperty>>();
            foreach (IList<ConditionProperty> vList in _conditionProperties)
            {
                List<ConditionProperty> globalConditionsInnerList = new List<ConditionProperty>();
                globalConditionsInnerList.AddRange(vList);
                globalConditionsToCopy.Add(globalConditionsInnerList);
            }
            // Only the area type, the conditions and the alias are carried over. The ordinal
            // number and other base state are not copied here.
            return new AreaPeriodAggregate(AreaType, globalConditionsToCopy) { UserDefinedColumnAlias = UserDefinedColumnAlias };
        }

        #endregion
    }
}

/*
 * Extends the simulation reader so that its generated SQL returns only the treatment-unit
 * alternatives of one optimization, together with their proportion. The constructor validates the
 * optimization and opens a ResultDb on its target database. Each protected override adds one
 * fragment to the query being built: the proportion column in the select list, a join to
 * OPTIMIZATIONRESULT, filters on the optimization guid and a positive proportion, and one derived
 * table per habitat property whose MeanHVk is selected. addHabitatJoins numbers its hab_tableN
 * aliases from 1, while addHabitatColumn takes the index from its caller, so both must follow the
 * same index sequence. GetPeriodTotalSelectStatement applies the same optimization filter to the
 * object-based select statement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using log4net;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Teldevex.Heureka.DomainLayer.HabitatModel.DynamicObject;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Class for extracting data from a Heureka database
    /// </summary>
    public class OptimizationReader : SimulationReader
    {
        /// <summary>
        /// Properties whose declaring type has one of these names pass the selected-properties
        /// check in addHabitatJoins even when the simulation selected other properties.
        /// </summary>
        private readonly string[] AlwaysIncludedTables = new []{ "StandObjectData", "TreatmentUnit", "SiteData" };

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OptimizationReader"/> class.
        /// </summary>
        /// <param name="optimization">The optimization.</param>
        /// <param name="simulation">The simulation.</param>
        public OptimizationReader(IOptimization optimization, Simulation simulation) 
            :base(simulation)
        {
            // The base constructor has already run by this point, but none of this reader's own
            // properties is set until every check passes. A SimulationNo of zero is accepted; only
            // negative values are rejected.
            if (optimization == null)
            {
                throw new ArgumentNullException("optimization");
            }

            if (optimization.SimulationNo < 0)
            {
                throw new ArgumentOutOfRangeException("optimization", "SimulationId can't be less than zero for the optimization");
            }

            if (optimization.ProjectGuid == Guid.Empty)
            {
                throw new ArgumentNullException("Project GUID");
            }

            if (optimization.TargetDatabase == null)
            {
                throw new ArgumentNullException("Target Database");
            }

            Optimization = optimization;
            SimId = optimization.SimulationNo;
            ProjectGuid = optimization.ProjectGuid;

            // 60 * 60 gives 3600 seconds for ResultDb's command timeout.
            var commandTimeout = 60 * 60; //1 hour
            ResultDatabase = new ResultDb(Optimization.TargetDatabase, ProjectGuid, commandTimeout);
            // Proportion is selected by default. Clearing this flag before a query is built drops
            // the column from selectCommonColumns, but the proportion filter in addConditions
            // still applies.
            IncludeProportionInQuery = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the optimization.
        /// </summary>
        /// <value>The optimization.</value>
        public IOptimization Optimization { get; private set; }

        #endregion

        protected override void selectCommonColumns(StringBuilder sbMainQuery)
        {
            base.selectCommonColumns(sbMainQuery);
            // Starts with a comma, so it relies on the base having already written at least one
            // column.
            if (Optimization != null && IncludeProportionInQuery)
            {
                sbMainQuery.AppendFormat(", OPTIMIZATIONRESULT.{0}", ProportionColumn);
                sbMainQuery.AppendLine();
            }
        }

        /// <summary>
        /// Emits one select-list entry for a habitat property, reading MeanHVk from the derived
        /// table hab_tableN that addHabitatJoins created for the same index. The declaring-type
        /// check accepts HabitatData itself or any type whose name contains "HabitatData".
        /// </summary>
        protected override bool addHabitatColumn(PropertyInfo pi, StringBuilder sbMainQuery, int habIndex)
        {
            if (pi == null || pi.DeclaringType == null)
            {
                throw new ArgumentException("Invalid property", "pi");
            }

            if (pi.DeclaringType != typeof(Teldevex.Heureka.DomainLayer.HabitatModel.HabitatData) && !pi.DeclaringType.Name.Contains("HabitatData"))
            {
                throw new ArgumentException("Property is not a member of type HabitatData", "pi");
            }

            var attrName = GetColumnName(pi, null, TreatmentUnitResultType.Treatment);
            var displayName = GetColumnDisplayName(pi, null, TreatmentUnitResultType.Treatment);

            // Square brackets quote the alias, so a display name that contains spaces is still a
            // valid column alias.
            var columnName = "[" + (UseDisplayNames ? displayName : attrName) + "]";

            var t = getHabitatTableName(habIndex);
            String value = String.Format("{0}.MeanHVk", t);

            var numDecimalsAttr = pi.GetAttribute<NumberOfDecimalsAttribute>();

            // Example: with rounding on, NumberOfDecimals 2 and index 3, this gives ",
            // COALESCE(ROUND(hab_table3.MeanHVk, 2),0) as [Name]". Rows with no habitat match come
            // from a LEFT JOIN and are reported as 0 rather than NULL.
            var valueRounding = (RoundNumericValues && numDecimalsAttr != null)
                                    ? string.Format("ROUND({0}, {1})", value, numDecimalsAttr.NumberOfDecimals)
                                    : value;

            sbMainQuery.AppendFormat(", COALESCE({0},0) as {1}", valueRounding, columnName).AppendLine();

            return true;
        }

        protected override void addJoins(IList<string> tableNames, StringBuilder sbQuery, bool multipleRowResult, bool simulationJoin, IList<PropertyInfo> lookUpColumns)
        {
            base.addJoins(tableNames, sbQuery, multipleRowResult, simulationJoin, lookUpColumns);

            if (Optimization != null)
            {
                // The join is added when the query returns one row per result, or when multi-row
                // results are not merged into one table. RIGHT JOIN keeps every OPTIMIZATIONRESULT
                // row even without a matching RESULT row, and addConditions then limits those rows
                // to this optimization.
                if (!multipleRowResult || !JoinResultsInOneTable)
                {
                    //Join the OptimizationResult!
                    sbQuery.AppendLine(" RIGHT JOIN OPTIMIZATIONRESULT ON RESULT.SimulationGuid = OPTIMIZATIONRESULT.SimulationGuid AND RESULT.TreatmentUnitGuid = OPTIMIZATIONRESULT.TreatmentUnitGuid AND RESULT.AlternativeNo = OPTIMIZATIONRESULT.AlternativeNo");
                }
            }
        }

        /// <summary>
        /// Goes through every result type and every property in its dictionary, in dictionary
        /// order. For each selected habitat property it appends a LEFT JOIN to a derived table that
        /// selects MeanHvk per ResultGuid for this optimization's habitat simulation. The method
        /// always returns true.
        /// </summary>
        protected override bool addHabitatJoins(StringBuilder sbMainQuery, IDictionary<PropertyInfo, IList<SpeciesGroupCode>>[] propertyDictionaries, TreatmentUnitResultType[] treatmentUnitResultTypes)
        {
            int habIndex = 1;
            ISet<string> selectedProperties = Simulation.SelectedProperties;
            for (int treatmentUnitResultTypeIndex = 0; treatmentUnitResultTypeIndex < treatmentUnitResultTypes.Length; treatmentUnitResultTypeIndex++)
            {
                if (null != propertyDictionaries[treatmentUnitResultTypeIndex])
                {
                    foreach (PropertyInfo pi in propertyDictionaries[treatmentUnitResultTypeIndex].Keys)
                    {
                        // A property passes when there is no selection (null or empty), when its
                        // DbName is selected, or when its declaring type's name is in
                        // AlwaysIncludedTables.
                        if (null == selectedProperties || selectedProperties.Count == 0 ||
                            selectedProperties.Contains(pi.DbName()) ||
                            (pi.DeclaringType != null && AlwaysIncludedTables.Contains(pi.DeclaringType.Name))) 
                        {
                            if (pi.DeclaringType == typeof(Teldevex.Heureka.DomainLayer.HabitatModel.HabitatData) || pi.DeclaringType.Name.Contains("HabitatData"))
                            {
                                var tableName = getHabitatTableName(habIndex);

                                var habitatModelAttribute = (ModelGuidAttribute)pi.GetCustomAttributes(typeof(ModelGuidAttribute)).FirstOrDefault();

                                string whereSearchClause;

                                // Without a ModelGuidAttribute, the model is matched by name, with
                                // each single quote doubled so the name stays a valid SQL string
                                // literal. With the attribute, the model is matched by its guid
                                // instead.
                                if (habitatModelAttribute == null)
                                {
                                    var nameForDbString = pi.Name.Replace("'", "''");
                                    whereSearchClause = string.Format("hab_sim_mod.HabitatModelName = '{0}'", nameForDbString);
                                }
                                else
                                {
                                    whereSearchClause = string.Format("hab_res.HabitatSimulationModelGuid = '{0}'", habitatModelAttribute.Guid);
                                }

                                sbMainQuery.AppendLine("LEFT JOIN (select hab_res.ResultGuid, hab_res.MeanHvk from HABITATSIMULATIONRESULT hab_res")
                                        .AppendLine("LEFT JOIN HABITATSIMULATIONMODEL hab_sim_mod ON hab_res.HabitatSimulationModelGuid = hab_sim_mod.HabitatSimulationModelGuid")
                                        .AppendLine("LEFT JOIN HABITATSIMULATION hab_sim ON hab_sim_mod.HabitatSimulationGuid = hab_sim.HabitatSimulationGuid")
                                        .AppendFormat("where hab_sim.OptimizationGuid = '{0}' and {1}) ", Optimization.Guid, whereSearchClause)
                                        .AppendFormat("as {0} on RESULT.ResultGuid = {0}.ResultGuid ", tableName).AppendLine();

                                // Only habitat properties use up an index, so the hab_table
                                // numbers run 1, 2, 3… however many non-habitat properties are
                                // skipped.
                                habIndex += 1;
                            }
                        }
                    }
                }
            }
            return true;
        }

        private string getHabitatTableName(int index)
        {
            return "hab_table" + index.ToString();
        }
        
        protected override void addConditions(StringBuilder sbQuery)
        {
            base.addConditions(sbQuery);
            if (Optimization != null)
            {
                // Rows of other optimizations and rows with zero proportion are dropped. The line
                // break below is appended whether or not an optimization is set.
                sbQuery.AppendFormat(" AND (OPTIMIZATIONRESULT.OptimizationGuid = '{0}') AND (OptimizationResult.{1} > 0)", Optimization.Guid, ProportionColumn);
            }
            sbQuery.AppendLine();
        }

        /// <summary>
        /// DefaultValueAttribute only informs designers and serializers; the constructor is what
        /// actually sets the initial value to true.
        /// </summary>
        [DefaultValue(true)]
        public bool IncludeProportionInQuery { get; set; }

        /// <summary>
        /// Adds an inner join to OPTIMIZATIONRESULT and the optimization filter to the base
        /// statement. If any simple aggregate reads a property declared on a type named exactly
        /// "HabitatData" (here the name must match exactly, unlike the Contains test elsewhere),
        /// only rows with Proportion = 1 are kept; otherwise any positive proportion is kept.
        /// </summary>
        public override SelectStatement GetPeriodTotalSelectStatement(PeriodAggregate[] periodAggregates, out IList<PeriodAggregate> excludedAggregates)
        {
            var retVal = base.GetPeriodTotalSelectStatement(periodAggregates, out excludedAggregates);

            if (Optimization != null)
            {
                bool containsHabitatData = false;

                foreach (var periodAggregate in periodAggregates)
                {
                    if (periodAggregate is SimplePeriodAggregate)
                    {
                        if (((SimplePeriodAggregate) periodAggregate).ResultProperty?.Property?.DeclaringType?.Name == "HabitatData")
                        {
                            containsHabitatData = true;
                        }
                    }
                }

                // Unlike the RIGHT JOIN in addJoins, this inner join drops results that have no
                // matching optimization row.
                retVal.AddJoin(new JoinedTable("OPTIMIZATIONRESULT", SqlJoinType.Inner, new StringSqlExpression("RESULT.SimulationGuid = OPTIMIZATIONRESULT.SimulationGuid AND RESULT.TreatmentUnitGuid = OPTIMIZATIONRESULT.TreatmentUnitGuid AND RESULT.AlternativeNo = OPTIMIZATIONRESULT.AlternativeNo")));
                retVal.AddSearchCondition(new StringSqlExpression("OPTIMIZATIONRESULT.OptimizationGuid = '{0}'", Optimization.Guid));
                retVal.AddSearchCondition(containsHabitatData
                                              ? new StringSqlExpression("OPTIMIZATIONRESULT.Proportion = 1")
                                              : new StringSqlExpression("OPTIMIZATIONRESULT.Proportion > 0"));
            }

            return retVal;
        }

        /// <summary>
        /// Used by selectCommonColumns and addConditions, and by PeriodAggregate.GetAreaExpression
        /// to multiply areas by the proportion.
        /// </summary>
        internal override string ProportionColumn
        {
            get { return "Proportion"; }
        }
    }
}

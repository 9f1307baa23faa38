/*
 * Builds SQL queries against the result database for habitat calculations, mostly through the
 * SelectStatement builder, and passes habitat save and delete calls to ResultDb. GetTreatmentUnits
 * keeps a copy of the caller's condition lists in _conditionProperties. It uses them to add table
 * joins and search conditions, and ToString and ConditionsToString later render the same lists as
 * text. So those two methods show the conditions of the most recent GetTreatmentUnits call. The
 * scalar queries and the save/delete calls go through _resultDb, so they need a project with a
 * configured target database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;

using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    /// <summary>
    /// Class for database for SVA and  end state module: command strings, joins and general functions using Heureka
    /// layer
    /// </summary>
    [Serializable()]
    public class HabitatModelDbHandler
    {
        #region Fields

        /// <summary>
        /// Stays null when the project has no usable target database; every member that uses it
        /// relies on it being set.
        /// </summary>
        private ResultDb _resultDb;

        #endregion Fields

        /// <summary>
        /// A ResultDb is built only when a ResultConfiguration exists, has a target database whose
        /// type is not NONE and has a non-empty connection string.
        /// </summary>
        public HabitatModelDbHandler(IProject project)
        {
            ResultConfiguration resultConfiguration = (ResultConfiguration)project.GetItem(typeof(ResultConfiguration));
            if (resultConfiguration == null || resultConfiguration.TargetDb == null ||
                resultConfiguration.TargetDb.Type == DBType.NONE || resultConfiguration.TargetDb.ConnectionString.Length == 0)
            {
                _resultDb = null;
            }
            else
            {
                _resultDb = new ResultDb(resultConfiguration.TargetDb, project.ProjectGuid, 120);
            }
        }

        public event EventHandler<EventArgs> ResultChanged;

        public override string ToString()
        {
            string text = base.ToString();
            // The " Where " suffix is added only when at least one stored condition list has an
            // entry; lists that exist but are all empty add nothing.
            if (_conditionProperties.Any(list => list.Any()))
            {
                text = text + " Where " + ConditionsToString();
            }

            return text;
        }

        /// <summary>
        /// Each read returns a new inner join that matches an optimization row to the RESULT row
        /// with the same simulation, alternative and treatment unit.
        /// </summary>
        internal JoinedTable OptimizationResultJoin
        {
            get
            {
                string criteria = " [RESULT].[SimulationGuid] = [OPTIMIZATIONRESULT].SimulationGuid and [RESULT].[AlternativeNo] = [OPTIMIZATIONRESULT].[AlternativeNo] "
                    + " and [RESULT].[TreatmentUnitGUID] = [OPTIMIZATIONRESULT].[TreatmentUnitGUID]";
                return new JoinedTable("OPTIMIZATIONRESULT", SqlJoinType.INNER, new StringSqlExpression(criteria));
            }
        }

        /// <summary>
        /// Returns the distinct treatment unit GUIDs of the given period that the optimization uses
        /// with a positive proportion. When condition lists are given, the results are also
        /// filtered by them.
        /// </summary>
        public DataTable GetTreatmentUnits(
            ReportHandling.ReportResult optimization, List<List<ConditionProperty>> conditionProperties, int period)
        {
            ResultReader reader = optimization.ResultHeader.GetResultReader();
            Guid optimizationGuid = optimization.ResultHeader.Guid;
            // Each inner list is copied, so later changes to the caller's lists do not alter the
            // stored conditions. Passing null leaves no conditions stored and applies no filter.
            _conditionProperties.Clear();
            if (conditionProperties != null)
            {
                foreach (List<ConditionProperty> properties in conditionProperties)
                {
                    _conditionProperties.Add(new List<ConditionProperty>(properties));
                }
            }

            string fromTable = "RESULT";
            SelectStatement selectStatement = new SelectStatement(fromTable);
            selectStatement.AddSelectItem(new ColumnItem(fromTable, "TreatmentUnitGuid"));
            selectStatement.AddJoin(OptimizationResultJoin);
            selectStatement.AddJoin(reader.TreatmentUnitJoin);
            List<String> joinTables = new List<string>();
            // Each condition needs the table that holds its property. A variable-type condition
            // compares against a second property, whose table is joined too. joinTables prevents
            // the same table from being joined twice.
            foreach (List<ConditionProperty> properties in _conditionProperties)
            {
                foreach (ConditionProperty property in properties)
                {
                    addConditionJoinTableToSelectStatement(
                        selectStatement, property.DeclaringType, joinTables, reader, fromTable);
                    if (property.ExpressionType == ExpressionType.Variable)
                    {
                        addConditionJoinTableToSelectStatement(
                            selectStatement, property.ExpressionProperty.Property.DeclaringType, joinTables, reader, fromTable);
                    }
                }
            }


            // The Guid is placed in the SQL as a quoted string in its default hyphenated form.
            StringSqlExpression optimizationGuidCondition
                = new StringSqlExpression(" [OPTIMIZATIONRESULT].[OptimizationGuid] = '" + optimizationGuid + "' ");
            StringSqlExpression propCondition
                = new StringSqlExpression(" [OPTIMIZATIONRESULT].[Proportion] > 0 ");
            StringSqlExpression periodCondition
                = new StringSqlExpression(" [RESULT].[Period] = " + period);
            // These three filters are added as global conditions, separate from the OR-grouped
            // search conditions below.
            selectStatement.AddGlobalCondition(optimizationGuidCondition);
            selectStatement.AddGlobalCondition(propCondition);
            selectStatement.AddGlobalCondition(periodCondition);


            // Grouping by the GUID alone yields each treatment unit once, even when joined tables
            // produce several matching rows.
            selectStatement.AddGroupByItem(new ColumnItem(fromTable, "TreatmentUnitGuid"));
            // Conditions within one inner list are added one after another. A
            // BreakSearchConditionWithOrSeparator call follows each list. This is the same
            // grouping that ConditionsToString prints as "and" within a list and "or" between
            // lists.
            foreach (List<ConditionProperty> properties in _conditionProperties)
            {
                foreach (ConditionProperty property in properties)
                {
                    selectStatement.AddSearchCondition(new ResultReaderConditionVisitor(reader, property));
                }
                selectStatement.BreakSearchConditionWithOrSeparator();
            }
            string queryString = selectStatement.ToString();
            DataTable dataTable = reader.GetDataTable(queryString);
            return dataTable;
        }

        /// <summary>
        /// Unlike GetTreatmentUnits, this has no period filter and no condition lists. Grouping by
        /// GUID and AreaFactor collapses the per-period RESULT rows into one row per treatment unit
        /// and area factor.
        /// </summary>
        public DataTable GetTreatmentUnitsAreaFactor(
            ReportHandling.ReportResult optimization)
        {
            ResultReader reader = optimization.ResultHeader.GetResultReader();
            Guid optimizationGuid = optimization.ResultHeader.Guid;

            string fromTable = "RESULT";
            string guidColumn = "TreatmentUnitGuid";
            string tuTable = "TREATMENTUNIT";
            string areaFactorColumn = "AreaFactor";

            SelectStatement selectStatement = new SelectStatement(fromTable);
            selectStatement.AddSelectItem(new ColumnItem(fromTable, guidColumn));
            selectStatement.AddSelectItem(new ColumnItem(tuTable, areaFactorColumn));
            selectStatement.AddJoin(OptimizationResultJoin);
            selectStatement.AddJoin(reader.TreatmentUnitJoin);
            StringSqlExpression optimizationGuidCondition
                = new StringSqlExpression(" [OPTIMIZATIONRESULT].[OptimizationGuid] = '" + optimizationGuid + "' ");
            StringSqlExpression propCondition
                = new StringSqlExpression(" [OPTIMIZATIONRESULT].[Proportion] > 0 ");
            selectStatement.AddSearchCondition(optimizationGuidCondition);
            selectStatement.AddSearchCondition(propCondition);
            selectStatement.AddGroupByItem(new ColumnItem(fromTable, guidColumn));
            selectStatement.AddGroupByItem(new ColumnItem(tuTable, areaFactorColumn));
            string queryString = selectStatement.ToString();
            DataTable dataTable = reader.GetDataTable(queryString);

            return dataTable;
        }

        // Method for finding out any necessary join of source tables containing variables or constraints 
        private void addConditionJoinTableToSelectStatement(
            SelectStatement selectStatement, Type type, List<string> joinTables, ResultReader resultReader, string propertyTable)
        {
            // propertyTable is the query's FROM table, so a property stored there needs no join. A
            // table is joined once, and is recorded in joinTables after the join is added.
            string joinTable = resultReader.GetTableName(type);
            if (joinTable != propertyTable && !joinTables.Contains(joinTable))
            {
                // Site, stand object and treatment unit data are keyed by simulation and treatment
                // unit, so they are inner-joined through RESULT on SimulationGuid and
                // TreatmentUnitGuid.
                if (type == typeof(Forest.SiteData) || type == typeof(Forest.StandObjectData) || type == typeof(Forest.TreatmentUnit))
                {
                    // RESULT is joined first only when the query does not already start from it;
                    // the callers in this class always start from RESULT.
                    if (selectStatement.FromTable != "RESULT")
                    {
                        StringSqlExpression sse0 = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}]",
                            propertyTable, "RESULT", resultReader.MainKeyColumn);
                        selectStatement.AddJoin(new JoinedTable("RESULT", SqlJoinType.INNER, sse0));
                    }
                    StringSqlExpression sse1 = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}] AND [{0}].[{3}] = [{1}].[{3}]",
                        "RESULT", joinTable, "SimulationGuid", "TreatmentUnitGuid");
                    selectStatement.AddJoin(new JoinedTable(joinTable, SqlJoinType.INNER, sse1));
                }
                else if (RowNoTables.Contains(propertyTable) && RowNoTables.Contains(joinTable))
                {
                    // Two row-numbered tables are matched row by row on ResultGuid plus RowNo.
                    StringSqlExpression sse3 = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}] AND [{0}].[{3}] = [{1}].[{3}]",
                        propertyTable, joinTable, "ResultGuid", "RowNo");
                    selectStatement.AddJoin(new JoinedTable(joinTable, SqlJoinType.INNER, sse3));
                }
                else
                {
                    // Any other table is left-joined on the reader's main key, so rows without a
                    // match there are still returned.
                    StringSqlExpression sse2 = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}]",
                        propertyTable, joinTable, resultReader.MainKeyColumn);
                    selectStatement.AddJoin(new JoinedTable(joinTable, SqlJoinType.LEFT, sse2));
                }
                joinTables.Add(joinTable);
            }
        }

        /// <summary>
        /// Needs a configured result database; _resultDb is null otherwise.
        /// </summary>
        internal void SaveHabitatResult(DataTable resultTable, Guid simulationGuid)
        {
            _resultDb.SaveHabitatResult(resultTable, simulationGuid);
        }

        internal void DeleteHabitatData(Guid optimizatoinGuid)
        {
            _resultDb.DeleteHabitatData(optimizatoinGuid);
        }

        /// <summary>
        /// CreateQueryString all condition property fields
        /// </summary>
        /// <returns>Search Condition String</returns>
        public string ConditionsToString()
        {
            // Example: lists [[a, b], [], [c]] give "a and b or c", where each letter is a
            // condition's ToStringShort text.
            StringBuilder sb = new StringBuilder();

            // Empty lists are skipped. The " or " separator is only added after text already
            // written.
            for (int index = 0; index < _conditionProperties.Count; index++)
            {
                List<ConditionProperty> list = _conditionProperties[index];
                if (list.Count == 0)
                {
                    continue;
                }

                if (sb.Length > 0)
                {
                    sb.Append(" or ");
                }

                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(" and ");
                    }

                    sb.Append(list[i].ToStringShort());
                }
            }

            return sb.ToString(); ;
        }

        public ResultDb ResultDb
        {
            get { return _resultDb; }
        }
        /// <summary>
        /// Looks up the ResultGuid of one treatment unit in one period of an optimization, using
        /// the same three-column match as OptimizationResultJoin.
        /// </summary>
        public long GetResultGuid(Guid optimizationGuid, Guid treatmentUnitGuid, int period)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT res.ResultGuid, res.Period, res.TreatmentUnitGuid");
            sb.AppendLine(" FROM [dbo].[OPTIMIZATIONRESULT] opt_res");
            sb.AppendLine(" JOIN [dbo].[RESULT]");
            sb.AppendLine(" res on opt_res.SimulationGuid = res.SimulationGuid and opt_res.TreatmentUnitGuid = res.TreatmentUnitGUID and res.AlternativeNo = opt_res.AlternativeNo");
            sb.Append(" WHERE opt_res.OptimizationGuid  =  '");
            sb.Append(optimizationGuid);
            sb.Append("' AND opt_res.TreatmentUnitGuid  =  '");
            sb.Append(treatmentUnitGuid);
            sb.Append("' AND res.Period = ");
            sb.Append(period);

            object res = ResultDb.GetScalar(sb.ToString());

            // No matching row gives -1. The cast is an unboxing, so it succeeds only if the
            // database returns a 64-bit integer.
            if (res != null)
            {
                return (long)res;
            }

            return -1;
        }

        /// <summary>
        /// TOP 1 over periods in descending order gives the highest period in the optimization's
        /// results.
        /// </summary>
        public int GetMaxPeriod(Guid optimizationGuid)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT TOP 1 Period AS MaxPeriod ");
            sb.AppendLine(" FROM [dbo].[OPTIMIZATIONRESULT] opt_res");
            sb.AppendLine(" JOIN [dbo].[RESULT]");
            sb.AppendLine(" res on opt_res.SimulationGuid = res.SimulationGuid and opt_res.TreatmentUnitGuid = res.TreatmentUnitGUID and res.AlternativeNo = opt_res.AlternativeNo");
            sb.Append(" WHERE opt_res.OptimizationGuid = '");
            sb.Append(optimizationGuid);
            sb.Append("'  ORDER BY Period DESC");

            object r = ResultDb.GetScalar(sb.ToString());

            // No rows gives 0. The unboxing cast needs the database to return a 32-bit integer.
            if (r != null)
            {
                return (int)r;
            }
            else
                return 0;
        }

        #region private

        /// <summary>
        /// Holds the conditions of the latest GetTreatmentUnits call; that call clears and refills
        /// it.
        /// </summary>
        private List<List<ConditionProperty>> _conditionProperties = new List<List<ConditionProperty>>();

        /// <summary>
        /// Tables whose rows are identified by ResultGuid plus RowNo; when both tables in a join
        /// are listed here, they are matched on both columns.
        /// </summary>
        private static readonly IList<string> RowNoTables = new List<string>
                                                                {
                                                                    "RESULT_TREATMENTDATA",
                                                                    "RESULT_VALUEDATA",
                                                                    "RESULT_DIAMETERCLASSCUTTINGSDATA",
                                                                };
        #endregion private
    }
}

/*
 * Builds SQL queries over an optimization's result data and passes habitat result saves and
 * deletes on to a ResultDb. The constructor creates the ResultDb only when the project's result
 * configuration names a usable target database. The methods going through ResultDb or _resultDb
 * depend on it, while GetTreatmentUnits and GetTreatmentUnitsAreaFactor query through the
 * optimization's own result reader. GetTreatmentUnits stores its conditions in
 * _conditionProperties, where ToString later reads them, and joins each table the conditions refer
 * to through addConditionJoinTableToSelectStatement.
 */
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    [Serializable]
    public class HabitatModelDbHandler
    {
        private ResultDb _resultDb;
        private string _treatmentUnitGuidColumnName = "TreatmentUnitGuid";

        /// <summary>
        /// A list of lists of ConditionProperty.
        /// </summary>
        /// <remarks>
        /// Use this to specify a 'Where' string. The outer lists will be added as OR
        /// conditions, and the inner lists AND conditions.
        /// </remarks>
        private List<List<ConditionProperty>> _conditionProperties = new List<List<ConditionProperty>>();
        /// <summary>
        /// If the project is null, or its configuration lacks a target database, a database type or
        /// a connection string, ResultDb stays null.
        /// </summary>
        public HabitatModelDbHandler(IProject project)
        {
            //no db set, likely test run from program.cs or calculateEffects
            if (project == null)
                return;

            var config = (ResultConfiguration)project.GetItem(typeof(ResultConfiguration));
            if (config == null || config.TargetDb == null || config.TargetDb.Type == DBType.None || config.TargetDb.ConnectionString.Length == 0)
            {
                _resultDb = null;
            }
            else
            {
                _resultDb = new ResultDb(config.TargetDb, project.ProjectGuid, 120);
            }
        }

        public override string ToString()
        {
            var str = base.ToString();
            // Conditions appear only when some inner list is non-empty, so a handler never
            // queried, or last queried with empty lists, prints just the base text.
            if (_conditionProperties.Any(l => l.Any()))
            {
                // has specified conditions
                str += " Where " + conditionsToString();
            }
            return str;
        }

        /// <summary>
        /// Returns the distinct treatment units that have a result row in the given period, tied to
        /// the optimization with a proportion above zero, and that meet the conditions. Conditions
        /// within an inner list are ANDed and the lists are ORed, and null conditions select every
        /// such unit.
        /// </summary>
        public HashSet<Guid> GetTreatmentUnits(ReportResult optimization, IList<IList<ConditionProperty>> conditionProperties, int period)
        {
            var resultReader = optimization.ResultHeader.GetResultReader();
            var optimizationGuid = optimization.ResultHeader.Guid;
            // Copying into the field replaces the conditions of any earlier call, so ToString
            // describes the latest query and later changes to the caller's lists have no effect.
            _conditionProperties.Clear();
            if (conditionProperties != null)
            {
                foreach (IList<ConditionProperty> conditionList in conditionProperties)
                {
                    _conditionProperties.Add(new List<ConditionProperty>(conditionList));
                }
            }

            var propertyTable = @"RESULT";
            var selectStatement = new SelectStatement(propertyTable);
            selectStatement.AddSelectItem(new ColumnItem(propertyTable, _treatmentUnitGuidColumnName));
            selectStatement.AddJoin(OptimizationResultJoin);
            selectStatement.AddJoin(resultReader.TreatmentUnitJoin); ;
            List<string> joinTables = new List<string>();
            // Every table a condition reads from must be joined before the conditions are added,
            // whether it comes through the condition's declaring types or, for a variable
            // expression, through the compared property's type. joinTables keeps any table from
            // being joined twice.
            foreach (List<ConditionProperty> conditionList in _conditionProperties)
            {
                foreach (ConditionProperty cond in conditionList)
                {
                    foreach (Type conditionType in cond.DeclaringTypes)
                    {
                        addConditionJoinTableToSelectStatement(selectStatement, conditionType,
                                                               joinTables, resultReader, propertyTable);
                    }
                    if (cond.ExpressionType == ExpressionType.Variable)
                    {
                        addConditionJoinTableToSelectStatement(selectStatement,
                                                               cond.ExpressionProperty.Property.DeclaringType,
                                                               joinTables, resultReader, propertyTable);
                    }
                }
            }

            StringSqlExpression globalCondition = new StringSqlExpression(@" [OPTIMIZATIONRESULT].[OptimizationGuid] = '" + optimizationGuid.ToString() + "' ");
            StringSqlExpression globalCondition2 = new StringSqlExpression(@" [OPTIMIZATIONRESULT].[Proportion] > 0 ");
            StringSqlExpression globalCondition3 = new StringSqlExpression(@" [RESULT].[Period] = " + period.ToString());
            selectStatement.AddGlobalCondition(globalCondition);
            selectStatement.AddGlobalCondition(globalCondition2);
            selectStatement.AddGlobalCondition(globalCondition3);
            // Grouping by TreatmentUnitGuid makes each unit come back once, however many result
            // rows match.
            selectStatement.AddGroupByItem(new ColumnItem(propertyTable, _treatmentUnitGuidColumnName));
            foreach (List<ConditionProperty> conditionList in _conditionProperties)
            {
                foreach (ConditionProperty cond in conditionList)
                {
                    selectStatement.AddSearchCondition(new ResultReaderConditionVisitor(resultReader, cond));
                }
                // Called once per inner list, after its conditions, to open the next OR
                // alternative.
                selectStatement.BreakSearchConditionWithOrSeparator();
            }

            var tUs = resultReader.GetDataTable(selectStatement.ToString());
            var result = new HashSet<Guid>();
            foreach (DataRow tu in tUs.Rows)
            {
                // The first column is TreatmentUnitGuid, and a value not in a Guid format makes
                // the Guid constructor throw.
                result.Add(new Guid(tu[0].ToString()));
            }

            return result;
        }
        
        /// <summary>
        /// Returns one row per distinct pair of TreatmentUnitGuid and AreaFactor for units with a
        /// positive proportion in the optimization, across all periods, since no period filter is
        /// applied.
        /// </summary>
        public DataTable GetTreatmentUnitsAreaFactor(ReportResult optimization)
        {
            var resultReader = optimization.ResultHeader.GetResultReader();
            var optimizationGuid = optimization.ResultHeader.Guid;
            string propertyTable = @"RESULT";
            string treatmentUnitGuidColumnName = "TreatmentUnitGuid";
            string treatmentUnit = @"TREATMENTUNIT";
            string areaFactorColumnName = "AreaFactor";
            var selectStatement = new SelectStatement(propertyTable);
            selectStatement.AddSelectItem(new ColumnItem(propertyTable, treatmentUnitGuidColumnName));
            selectStatement.AddSelectItem(new ColumnItem(treatmentUnit, areaFactorColumnName));
            selectStatement.AddJoin(OptimizationResultJoin);
            selectStatement.AddJoin(resultReader.TreatmentUnitJoin);

            StringSqlExpression searchCondition1 = new StringSqlExpression(@" [OPTIMIZATIONRESULT].[OptimizationGuid] = '" + optimizationGuid.ToString() + "' ");
            StringSqlExpression searchCondition2 = new StringSqlExpression(@" [OPTIMIZATIONRESULT].[Proportion] > 0 ");
            selectStatement.AddSearchCondition(searchCondition1);
            selectStatement.AddSearchCondition(searchCondition2);
            selectStatement.AddGroupByItem(new ColumnItem(propertyTable, treatmentUnitGuidColumnName));
            selectStatement.AddGroupByItem(new ColumnItem(treatmentUnit, areaFactorColumnName));
            return resultReader.GetDataTable(selectStatement.ToString());
        }

        /// <summary>
        /// Joins the table mapped to type, unless it is the main table or already joined, and
        /// records it in joinTables. The join shape is chosen in order: time-series tables joined
        /// per simulation, then tables joined on ResultGuid and RowNo when the main table is one of
        /// them too, then a left join on the reader's main key.
        /// </summary>
        private void addConditionJoinTableToSelectStatement(SelectStatement selectStatement, Type type,
                                                            List<string> joinTables, ResultReader resultReader, string propertyTable)
        {
            string tableName = resultReader.GetTableName(type);
            if (tableName != propertyTable && !joinTables.Contains(tableName))
            {
                if (type == typeof(SiteData) ||
                    type == typeof(StandObjectData) ||
                    type == typeof(TreatmentUnit))
                {
                    // For tables containing time series (Age,...) we need to make sure we use the 
                    // rows with the simulation guid set.
                    if (selectStatement.FromTable != "RESULT")
                    {
                        // Inner-joins RESULT on the main key first so that the join below has a
                        // RESULT table to match. With RESULT as the main table, as in
                        // GetTreatmentUnits, this step is skipped.
                        var joinResult = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}]", propertyTable, "RESULT", resultReader.MainKeyColumn);
                        selectStatement.AddJoin(new JoinedTable("RESULT", SqlJoinType.InnerJoin, joinResult));
                    }
                    var joinExpr = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}] AND [{0}].[{3}] = [{1}].[{3}]", "RESULT", tableName, "SimulationGuid", "TreatmentUnitGuid");
                    selectStatement.AddJoin(new JoinedTable(tableName, SqlJoinType.InnerJoin, joinExpr));
                }

                else if (_rowNoTables.Contains(propertyTable) && _rowNoTables.Contains(tableName))
                {
                    var joinExpr = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}] AND [{0}].[{3}] = [{1}].[{3}]", propertyTable, tableName, "ResultGuid", "RowNo");
                    selectStatement.AddJoin(new JoinedTable(tableName, SqlJoinType.InnerJoin, joinExpr));
                }
                else
                {
                    var joinExpr = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}]", propertyTable, tableName, resultReader.MainKeyColumn);
                    // A left join keeps result rows that have no match in the joined table,
                    // leaving that table's columns null for them.
                    selectStatement.AddJoin(new JoinedTable(tableName, SqlJoinType.LeftJoin, joinExpr));
                }
                joinTables.Add(tableName);
            }
        }

        /// <summary>
        /// These tables has the 'Rowno' field(key) too.
        /// </summary>
        private static readonly IList<string> _rowNoTables = new List<string>()
        {
            "RESULT_TREATMENTDATA",
            "RESULT_VALUEDATA",
            "RESULT_DIAMETERCLASSCUTTINGSDATA",
        };

        /// <summary>
        /// Built anew on each read, it ties each RESULT row to the OPTIMIZATIONRESULT row that
        /// shares its simulation, alternative number and treatment unit, which lets the queries
        /// filter by optimization guid and proportion.
        /// </summary>
        private JoinedTable OptimizationResultJoin
        {
            get
            {
                return new JoinedTable("OPTIMIZATIONRESULT", SqlJoinType.InnerJoin, new StringSqlExpression(" [RESULT].[SimulationGuid] = [OPTIMIZATIONRESULT].SimulationGuid and [RESULT].[AlternativeNo] = [OPTIMIZATIONRESULT].[AlternativeNo]  and [RESULT].[TreatmentUnitGUID] = [OPTIMIZATIONRESULT].[TreatmentUnitGUID]"));
            }
        }

        /// <summary>
        /// These four wrappers pass straight to ResultDb, so they need a handler built with a
        /// configured target database.
        /// </summary>
        internal void SaveHabitatResult(DataTable habitatSimulationTable, DataTable habitatSimulationModelTable, DataTable habitatSimulationResultTable, Guid simulationGuid)
        {
            ResultDb.SaveHabitatResult(habitatSimulationTable, habitatSimulationModelTable, habitatSimulationResultTable, simulationGuid);
        }

        internal void DeleteHabitatData(Guid optimizationGuid)
        {
            ResultDb.DeleteHabitatData(optimizationGuid);
        }

        internal void DeleteHabitatData(Guid guid, string column)
        {
            ResultDb.DeleteHabitatData(guid, column);
        }

        internal void DeleteHabitatData(Guid guid, string[] modelNames)
        {
            ResultDb.DeleteHabitatData(guid, modelNames);
        }

        /// <summary>
        /// Empty inner lists are skipped. An " or " is added only between non-empty lists,
        /// so an empty first list gives no leading " or ".
        /// </summary>
        private string conditionsToString()
        {
            // Example: inner lists [a, b], [] and [c] give "a and b or c", each letter being that
            // condition's ToStringShort text.
            var sb = new StringBuilder();
            for (int i = 0; i < _conditionProperties.Count; i++)
            {
                List<ConditionProperty> conditions = _conditionProperties[i];
                if (conditions.Count != 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" or ");
                    }
                    for (int j = 0; j < conditions.Count; j++)
                    {
                        if (j > 0)
                        {
                            sb.Append(" and ");
                        }
                        sb.Append(conditions[j].ToStringShort());
                    }
                }
            }
            return sb.ToString();
        }

        public ResultDb ResultDb
        {
            get
            {
                return _resultDb;
            }
        }

        /// <summary>
        /// Lists the habitat models of every habitat simulation recorded for the optimization, with
        /// the Guid appended in its default hyphenated form inside quotes.
        /// </summary>
        internal DataTable GetHabitatSimulationModels(Guid optimizationGuid)
        {
            var sb = new StringBuilder();
            sb.AppendLine(" SELECT hab_sim_mod.[HabitatSimulationModelGuid]");
            sb.AppendLine(" ,hab_sim_mod.[HabitatSimulationGuid]");
            sb.AppendLine(" ,hab_sim_mod.[HabitatModelName]");
            sb.AppendLine(" ,hab_sim_mod.[HabitatModelDisplayName]");
            sb.AppendLine(" ,hab_sim_mod.[HabitatModelDescription]");
            sb.AppendLine(" FROM [dbo].[HABITATSIMULATIONMODEL] hab_sim_mod");
            sb.Append(" INNER JOIN [dbo].[HABITATSIMULATION] hab_sim ON hab_sim_mod.HabitatSimulationGuid = hab_sim.HabitatSimulationGuid");
            sb.Append(" WHERE hab_sim.[OptimizationGuid] =   '");
            sb.Append(optimizationGuid);
            sb.Append("' ;");
            return _resultDb.GetDataTable(sb.ToString());
        }

        /// <summary>
        /// Same columns for all habitat simulations in the database, with DISTINCT dropping
        /// duplicate rows.
        /// </summary>
        internal DataTable GetHabitatSimulationModels()
        {
            var sb = new StringBuilder();
            sb.AppendLine(" SELECT DISTINCT hab_sim_mod.[HabitatSimulationModelGuid]");
            sb.AppendLine(" ,hab_sim_mod.[HabitatSimulationGuid]");
            sb.AppendLine(" ,hab_sim_mod.[HabitatModelName]");
            sb.AppendLine(" ,hab_sim_mod.[HabitatModelDisplayName]");
            sb.AppendLine(" ,hab_sim_mod.[HabitatModelDescription]");
            sb.AppendLine(" FROM [dbo].[HABITATSIMULATIONMODEL] hab_sim_mod");
            sb.Append(" INNER JOIN [dbo].[HABITATSIMULATION] hab_sim ON hab_sim_mod.HabitatSimulationGuid = hab_sim.HabitatSimulationGuid ;");
            return _resultDb.GetDataTable(sb.ToString());
        }

        /// <summary>
        /// Looks up the result row of one treatment unit in one period of the optimization and
        /// returns its ResultGuid, or -1 when the scalar query gives null. The unboxing cast works
        /// only if the value comes back as a 64-bit integer.
        /// </summary>
        public long GetResultGuid(Guid optimizationGuid, string treatmentUnitGuid, int period)
        {
            var sb = new StringBuilder();
            sb.AppendLine(" SELECT res.ResultGuid, res.Period, res.TreatmentUnitGuid");

            sb.AppendLine(" FROM [dbo].[OPTIMIZATIONRESULT] opt_res");
            sb.AppendLine(" JOIN [dbo].[RESULT]");
            sb.AppendLine(" res on opt_res.SimulationGuid = res.SimulationGuid and opt_res.TreatmentUnitGuid = res.TreatmentUnitGUID and res.AlternativeNo = opt_res.AlternativeNo");
            sb.Append(" WHERE opt_res.OptimizationGuid  =  '");
            sb.Append(optimizationGuid);
            sb.Append("' AND opt_res.TreatmentUnitGuid  =  '");
            // A null unit guid becomes empty text, and single quotes are doubled so the value
            // stays inside its SQL string literal.
            sb.Append((treatmentUnitGuid ?? string.Empty).Replace("'", "''"));
            sb.Append("' AND res.Period = ");
            sb.Append(period);
            var result = ResultDb.GetScalar(sb.ToString());
            if(result!=null)
                return (long)result;
            else
                return -1;
        }

        /// <summary>
        /// Ordering by Period descending and taking the top row yields the optimization's highest
        /// period. It returns 0 when the query gives null, and the cast needs a 32-bit integer.
        /// </summary>
        public int GetMaxPeriod(Guid optimizationGuid)
        {
            var sb = new StringBuilder();
            sb.AppendLine(" SELECT TOP 1 Period AS MaxPeriod ");
            sb.AppendLine(" FROM [dbo].[OPTIMIZATIONRESULT] opt_res");
            sb.AppendLine(" JOIN [dbo].[RESULT]");
            sb.AppendLine(" res on opt_res.SimulationGuid = res.SimulationGuid and opt_res.TreatmentUnitGuid = res.TreatmentUnitGUID and res.AlternativeNo = opt_res.AlternativeNo");
            sb.Append(" WHERE opt_res.OptimizationGuid = '");
            sb.Append(optimizationGuid);
            sb.Append("'  ORDER BY Period DESC");
            var result = ResultDb.GetScalar(sb.ToString());
            if(result!=null)
                return (int)result;
            else
                return 0;
        }
    }
}

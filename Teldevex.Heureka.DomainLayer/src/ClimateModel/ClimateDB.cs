/*
 * Reads and removes climate scenario data in the forest database: scenarios, the cells of a
 * scenario, and the biomass effect rows of a cell. The three read methods each open their own EF
 * Core context and return a list or array that is fully loaded before the context is disposed.
 * Removal deletes biomass effects, then cells, then the scenario itself. On SQL Server it does
 * this with raw SQL in one transaction; on other providers it goes through the context. Either
 * path reports failure as false rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using MultiLang;

using System.Data;
using System.Data.Common;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    class ClimateDb : IClimateDb
    {
        private readonly DBInfo _dbInfo;

        internal ClimateDb(DBInfo dbInfo)
        {
            this._dbInfo = dbInfo;
        }

        /// <summary>
        /// The explicit IClimateDb members only forward to the private reads, so callers see these
        /// methods only through the interface.
        /// </summary>
        IList<ScenarioEntity> IClimateDb.GetScenarioDataTable()
        {
            return GetScenarioData();
        }

        IList<ScenarioCellEntity> IClimateDb.GetScenarioCellDataTable(
            Guid scenarioGuid)
        {
            return this.GetTemperatureSumData(scenarioGuid);
        }

        ScenarioBiomassEffectEntity[]
            IClimateDb.GetBiomassEffectDataTable(Guid scenarioCellGuid)
        {
            return this.GetBiomassEffectData(scenarioCellGuid);
        }

        public bool RemoveScenario(Guid scenarioGuid)
        {
            // Any provider other than MsSql takes the context path, because the join delete below
            // is SQL Server syntax.
            if (_dbInfo.Provider != DbProvider.MsSql)
            {
                return removeScenarioThroughContext(scenarioGuid);
            }
            // Declared outside the try so the catch can still reach the transaction if a later
            // step throws.
            DbTransaction tx = null;

            try
            {
                using (var db = DBFactory.GetDB(_dbInfo, null))
                {
                    db.Open();

                    tx = db.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Rows are deleted from the bottom up: biomass effects are found through their
                    // cell's scenario, then cells, then the scenario. This way no remaining row
                    // still refers to a removed one.
                    string sqlString =
                        string.Format(
                        "delete t FROM ScenarioBiomassEffect t JOIN ScenarioCell ON " +
                        "t.ScenarioCellGuid = ScenarioCell.ScenarioCellGuid JOIN Scenario " +
                        "ON Scenario.ScenarioGuid = ScenarioCell.ScenarioGuid WHERE " +
                        "Scenario.ScenarioGuid = '{0}'", scenarioGuid);

                    runCommand(db, tx, sqlString);

                    sqlString =
                        string.Format(
                        "DELETE FROM ScenarioCell where ScenarioGuid = '{0}'",
                        scenarioGuid);

                    runCommand(db, tx, sqlString);

                    sqlString =
                        string.Format(
                        "DELETE FROM Scenario where ScenarioGuid = '{0}'",
                        scenarioGuid);

                    runCommand(db, tx, sqlString);

                    // All three deletes become visible together; if any command throws, Commit is
                    // never reached and the method returns false.
                    tx.Commit();
                    db.Close();
                }
                return true;
            }
            catch (Exception)
            {
                if (tx != null)
                {
                    // The connection is already disposed here, which rolls back the open transaction.
                    try { tx.Rollback(); } catch (Exception) { }
                }
                // Every exception, including connection failures, ends here as a false result; the
                // caller gets no detail about what failed.
                return false;
            }
        }

        /// <summary>
        /// The same removal on the other engines (the join delete above is SQL Server's), through
        /// the forest database's EF Core model: one SaveChanges, one transaction.
        /// </summary>
        private bool removeScenarioThroughContext(Guid scenarioGuid)
        {
            try
            {
                using var context = _dbInfo.CreateForestContext();
                // The cell keys are loaded into a list first, so the Contains call below can be
                // translated into a query over those keys.
                var cells = context.ScenarioCells.Where(cell => cell.ScenarioGuid == scenarioGuid).Select(cell => cell.ScenarioCellGuid).ToList();
                context.ScenarioBiomassEffects.RemoveRange(context.ScenarioBiomassEffects.Where(effect => cells.Contains(effect.ScenarioCellGuid)));
                context.ScenarioCells.RemoveRange(context.ScenarioCells.Where(cell => cell.ScenarioGuid == scenarioGuid));
                context.Scenarios.RemoveRange(context.Scenarios.Where(scenario => scenario.ScenarioGuid == scenarioGuid));
                // A scenario with no cells or effects still succeeds: the empty RemoveRange calls
                // add nothing, and only the scenario row is deleted.
                context.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The transaction is attached to the command because a command run on a connection that
        /// has an open transaction must carry that transaction.
        /// </summary>
        private void runCommand(DBBase db, DbTransaction tx, string commandString)
        {
            DbCommand dbCommand = db.CreateCommand();
            dbCommand.Transaction = tx;
            dbCommand.CommandText = commandString;
            dbCommand.Connection = db.Connection;
            dbCommand.ExecuteNonQuery();
        }

        private void removeAllRowsFromTable(
            DataTable table, DbDataAdapter adapter)
        {
            // Rows are walked from the end because deleting a newly added row removes it from the
            // collection, which would make an ascending index skip rows. Update then sends the
            // pending deletes through the adapter.
            for (int i = table.Rows.Count - 1; i >= 0; i--)
                table.Rows[i].Delete();
            adapter.Update(table);
        }

        private IList<ScenarioEntity> GetScenarioData()
        {
            // ToList runs the query before the using declaration disposes the context at the end
            // of the method.
            using var context = _dbInfo.CreateForestContext();
            return context.Scenarios.ToList();
        }

        private IList<ScenarioCellEntity>
            GetTemperatureSumData(Guid scenarioGuid)
        {
            using var context = _dbInfo.CreateForestContext();
            // A scenario with no cells gives an empty list, not null.
            return context.ScenarioCells.Where(cell => cell.ScenarioGuid == scenarioGuid).ToList();
        }

        private ScenarioBiomassEffectEntity[] GetBiomassEffectData(
            Guid scenarioCellGuid)
        {
            using var context = _dbInfo.CreateForestContext();
            return context.ScenarioBiomassEffects.Where(effect => effect.ScenarioCellGuid == scenarioCellGuid).ToArray();
        }

    }
}

/*
 * Writes per-treatment-unit correction factors to the CorrectionFactor table and deletes them by
 * treatment unit. UpdateDatabase works through a typed dataset and data adapter, and
 * UpdateDatabaseWithBulkCopy inserts through SqlBulkCopy. Every call gets its connection and
 * transaction from setupDb and setupTransaction. Without a manual transaction, each call opens its
 * own connection, then commits or rolls back and closes it. After BeginTransaction or
 * SetupDatabaseForBulkCopy, one connection and transaction are kept in _db and _tx across calls
 * until CommitTransaction or CancelTransaction. UpdateDatabaseWithBulkCopy reads _db and _tx
 * directly, so SetupDatabaseForBulkCopy has to run before it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public class CorrectionFactorDbHandler
    {
        #region Class variables

        /// <summary>
        /// Holds information related to database
        /// </summary>
        readonly DBInfo _dbInfo;

        #endregion Class variables

        #region Class methods
        public CorrectionFactorDbHandler(DBInfo dbinfo)
        {
            _dbInfo = dbinfo;
        }

        /// <summary>
        /// While true, the write methods reuse _db and _tx and leave commit, rollback and closing
        /// to the caller.
        /// </summary>
        private bool _manualTransaction;

        private IDbTransaction _tx;
        private DBBase _db;

        /// <summary>
        /// Only sets the flag. The connection and transaction are created lazily by the next write
        /// call.
        /// </summary>
        public void BeginTransaction()
        {
            _manualTransaction = true;
        }

        /// <summary>
        /// The connection is closed and the manual flag is cleared even when no transaction was
        /// opened.
        /// </summary>
        public void CancelTransaction()
        {
            if (_tx != null)
            {
                _tx.Rollback();
                _tx = null;
            }
            _manualTransaction = false;

            _db?.Close();
        }

        /// <summary>
        /// The manual flag is cleared only together with an existing transaction. The connection is
        /// closed in either case, and _db keeps its reference, which setupDb opens again on the
        /// next call.
        /// </summary>
        public void CommitTransaction()
        {
            if (_tx != null)
            {
                _tx.Commit();
                _tx = null;
                _manualTransaction = false;
            }

            _db?.Close();
        }

        /// <summary>
        /// There is no early return here, so the IN list is built even when the sequence is empty.
        /// </summary>
        public void RemoveCorrectionFactors(IEnumerable<Guid> guidsToRemove)
        {
            IDbTransaction tx = null;
            DBBase db = null;
            try
            {
                db = setupDb();

                // Start the transaction
                tx = setupTransaction(db);


                var sql = new StringBuilder("DELETE FROM CorrectionFactor WHERE TreatmentUnitGuid IN (");
                // Two GUIDs give IN ('guid1','guid2'). Each value is quoted as text.
                sql.Append(string.Join(",", guidsToRemove.Select(g => "'" + g.ToString() + "'")));
                sql.Append(")");
                db.BuildCommand(tx, sql.ToString()).ExecuteNonQuery();
                // Commits only when this call owns the transaction; in manual mode the caller
                // commits.
                if (!_manualTransaction)
                {
                    tx.Commit();
                }
            }
            catch (Exception)
            {
                // In manual mode nothing is rolled back here; the caller has to call
                // CancelTransaction.
                if (!_manualTransaction && tx != null)
                {
                    tx.Rollback();
                }
                throw;
            }
            finally
            {
                // A manual connection stays open so later calls in the same transaction can use
                // it.
                if (!_manualTransaction)
                {
                    db?.Close();
                }
            }
        }

        /// <summary>
        /// Stores factors per treatment unit; values that are exactly 1.0 only reset existing rows,
        /// and existing rows with the same key are updated instead of duplicated.
        /// </summary>
        public void UpdateDatabase<T>(IDictionary<Guid, T> corrFactors, CorrectionType corrType)
        {
            // Returns before any connection is opened, and avoids building an empty IN list.
            if (corrFactors.Count == 0)
            {
                return;
            }
            IDbTransaction tx = null;
            DBBase db = null;
            try
            {
                db = setupDb();

                // Start the transaction
                tx = setupTransaction(db);

                // Init Tu dataset
                var ds = new dsForest();
                // The constraint and relation are removed so that TreatmentUnit rows can be filled
                // without the rows on the other side of that relation.
                ds.TreatmentUnit.Constraints.Remove("FK_StandObject_TreatmentUnit");
                ds.Relations.Remove("FK_StandObject_TreatmentUnit");
                db.BuildDbAdapter(tx, "SELECT * FROM AREA").Fill(ds);

                // Open a data adapter to use for selecting the rows we need:
                var selectRows = new StringBuilder();
                // The IN list is kept separately because the same list is reused in the
                // CorrectionFactor query.
                var inRows = new StringBuilder();
                selectRows.AppendLine("SELECT * FROM TreatmentUnit WHERE TreatmentUnitGUID in ");
                inRows.Append("(");
                inRows.Append(string.Join(",", corrFactors.Select(kv => "'" + kv.Key.ToString() + "'")));
                inRows.AppendLine(")");

                selectRows.Append(inRows);

                db.BuildDbAdapter(tx, selectRows.ToString()).Fill(ds);

                // Fill correction factor table
                var da = db.BuildDbAdapter(tx, string.Format("SELECT * FROM CORRECTIONFACTOR WHERE TreatmentUnitGuid in {0} ", inRows));
                // This adapter's generated commands later write the dataset back. The existing
                // rows are loaded so that addOrUpdateRow can find and change them instead of
                // adding duplicates.
                da.Fill(ds);
                // The query filters only by GUID, so a unit counts as stored if it has rows of any
                // correction type.
                var storedUnitGuids = new HashSet<Guid>(ds.CorrectionFactor.Select(r => r.TreatmentUnitGuid));

                // Go through and add new rows for changed species groups
                if (corrFactors.Count > 0) {
                    // The dictionary layout is chosen from the first value only. Values of the
                    // other type fail the `as` cast and are skipped.
                    if (corrFactors.Values.ElementAt(0) is SpeciesCollection) {
                        foreach (var tuGuid in corrFactors.Keys) {
                            var corrSpecies = corrFactors[tuGuid] as SpeciesCollection;
                            if (corrSpecies != null) {
                                // The loop walks every key of SpeciesCollection.Keys, not only the
                                // entries set on this value, so each species group is considered
                                // for each unit.
                                foreach (var spGroup in SpeciesCollection.Keys) {
                                    var corrFactor = corrSpecies[spGroup];
                                    // Example: a factor of 1.0 for a unit with no stored rows is
                                    // skipped. For a stored unit it is passed on, and a matching
                                    // row is reset to 1.0. If no row matches, addOrUpdateRow still
                                    // adds nothing.
                                    if (!corrFactor.Equals(1.0) || storedUnitGuids.Contains(tuGuid)) {
                                        insertCorrFactor(ds, tuGuid, spGroup, corrFactor, corrType);
                                    }
                                }
                            }
                        }
                    }
                    else if (corrFactors.Values.ElementAt(0) is Dictionary<SpeciesCode, double>) {
                        // Assume that the correction factors are specific by species code
                        foreach (var tuGuid in corrFactors.Keys) {
                            var corrSpecies = corrFactors[tuGuid] as Dictionary<SpeciesCode, double>;
                            if (corrSpecies != null) {
                                foreach (var spCode in corrSpecies.Keys) {
                                    var corrFactor = corrSpecies[spCode];
                                    // Same rule as for species groups: 1.0 is only written when
                                    // the unit already has stored rows.
                                    if (!corrFactor.Equals(1.0) || storedUnitGuids.Contains(tuGuid)) {
                                        insertCorrFactor(ds, tuGuid, spCode, corrFactor, corrType);
                                    }
                                }
                            }
                        }
                    }
                }


                // Only the command text is replaced; the parameters of the generated command stay.
                // Rows are matched on treatment unit, correction type, species group and species
                // code, and a NULL species code matches NULL.
                if (da.UpdateCommand != null) {
                    da.UpdateCommand.CommandText =
                        "UPDATE [CORRECTIONFACTOR] SET [CorrectionFactor] = @CorrectionFactor WHERE (([TreatmentUnitGuid] = @TreatmentUnitGuid) AND ([CorrectionType] = @CorrectionType) AND ([SpeciesGroup] = @SpeciesGroup) AND ([SpeciesCode] = @SpeciesCode OR @SpeciesCode is NULL and [SpeciesCode] is NULL))";
                    da.Update(ds);
                    if (!_manualTransaction) {
                        tx.Commit();
                    }
                }
                else {
                    // The exception is caught below, so an owned transaction is rolled back before
                    // it is rethrown.
                    throw new Exception("No update performed because no update command was generated");
                }
            }
            catch (Exception)
            {
                if (!_manualTransaction && tx != null)
                {
                    tx.Rollback();
                }
                throw;
            }
            finally
            {
                if (!_manualTransaction)
                {
                    db?.Close();
                }
            }
        }

        /// <summary>
        /// In manual mode a single DB object is created once and reused. Otherwise every call gets
        /// a new one. Open is called in both cases, so a reused connection is reopened after
        /// CommitTransaction or CancelTransaction closes it.
        /// </summary>
        private DBBase setupDb()
        {
            // Use current db for manual transactions. Otherwise use a new one
            if (_manualTransaction && _db == null)
            {
                _db = DBFactory.GetDB(_dbInfo);
            }

            var db = _db ?? DBFactory.GetDB( _dbInfo );
            db.Open();
            return db;
        }

        /// <summary>
        /// The same rule as setupDb. Outside manual mode _tx is normally null, so a fresh
        /// ReadCommitted transaction is returned, which the caller owns.
        /// </summary>
        private IDbTransaction setupTransaction(DBBase db)
        {
            // Use current transaction for manual transactions. Otherwise use a new one
            if (_manualTransaction && _tx == null)
            {
                _tx = db.BeginTransaction(IsolationLevel.ReadCommitted);
            }

            return _tx ?? db.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// SpeciesCode is not set, so the row has a NULL species code and matches only stored rows
        /// without one.
        /// </summary>
        private void insertCorrFactor(dsForest dsTarget, Guid tuGuid, SpeciesGroupCode speciesGroupCode, double corrFactor, CorrectionType corrType)
        {
            var newRow = dsTarget.CorrectionFactor.NewCorrectionFactorRow();
            newRow.CorrectionType = (int) corrType;
            newRow.SpeciesGroup = (int)speciesGroupCode;
            newRow.CorrectionFactor = corrFactor;
            newRow.TreatmentUnitGuid = tuGuid;

            addOrUpdateRow(dsTarget, newRow);
        }

        private void insertCorrFactor(dsForest dsTarget, Guid tuGuid, SpeciesCode speciesCode, double corrFactor,
            CorrectionType corrType)
        {
            var newRow = dsTarget.CorrectionFactor.NewCorrectionFactorRow();
            newRow.CorrectionType = (int)corrType;
            // The group is derived from the code, so rows keyed by species also carry the group
            // column used in matching.
            newRow.SpeciesGroup = (int)SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode);
            newRow.SpeciesCode = (int)speciesCode;
            newRow.CorrectionFactor = corrFactor;
            newRow.TreatmentUnitGuid = tuGuid;

            addOrUpdateRow(dsTarget, newRow);
        }

        /// <summary>
        /// The new row is still detached, so Select searches only rows loaded or added before. If
        /// more than one row matches, only the first is changed. Example filter: TreatmentUnitGuid
        /// = '…' AND CorrectionType = 2 AND SpeciesGroup = 1 AND SpeciesCode IS NULL.
        /// </summary>
        private void addOrUpdateRow(dsForest dsTarget, dsForest.CorrectionFactorRow row)
        {
            var selectClause = $"TreatmentUnitGuid = '{row.TreatmentUnitGuid}' AND " +
                               $"CorrectionType = {row.CorrectionType} AND " +
                               $"SpeciesGroup = {row.SpeciesGroup} AND ";
            if (row.IsSpeciesCodeNull())
            {
                selectClause += "SpeciesCode IS NULL";
            }
            else
            {
                selectClause += "SpeciesCode = " + row.SpeciesCode;
            }

            var res = dsTarget.CorrectionFactor.Select(selectClause);
            if (res.Length > 0)
            {
                res[0]["CorrectionFactor"] = row.CorrectionFactor;
            }
            else if (!row.CorrectionFactor.Equals(1.0)) // 1 is default: it resets a stored row but adds none
            {
                dsTarget.CorrectionFactor.Rows.Add((DataRow)row);
            }
        }


        /// <summary>
        /// This is the only entry point that makes UpdateDatabaseWithBulkCopy usable: it sets
        /// manual mode, opens _db and starts _tx.
        /// </summary>
        public void SetupDatabaseForBulkCopy()
        {
            _manualTransaction = true;
            _db = setupDb();
            _db.SetQueryTimeout(0);
            _tx = setupTransaction(_db);
        }


        /// <summary>
        /// Every call in this class uses the default, so TableLock is always added. KeepIdentity
        /// and CheckConstraints are always set. Columns map by identical name, and the destination
        /// table is the DataTable's name.
        /// </summary>
        private static void bulkCommit(System.Data.SqlClient.SqlConnection conn, IDbTransaction tx, DataTable table, bool clusteredIndex = false)
        {
            var copyOptions = clusteredIndex ? System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity : System.Data.SqlClient.SqlBulkCopyOptions.KeepIdentity | System.Data.SqlClient.SqlBulkCopyOptions.TableLock;
            copyOptions |= System.Data.SqlClient.SqlBulkCopyOptions.CheckConstraints;
            
            using (var bulkCopy = new System.Data.SqlClient.SqlBulkCopy(conn, copyOptions, (System.Data.SqlClient.SqlTransaction)tx))
            {
                bulkCopy.BatchSize = 10000;
                // SqlBulkCopy counts this timeout in seconds.
                bulkCopy.BulkCopyTimeout = 3600;

                foreach (DataColumn column in table.Columns)
                {
                    bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                }


                bulkCopy.DestinationTableName = table.TableName;
                bulkCopy.WriteToServer(table);
            }
        }


        /// <summary>
        /// Fastest if database is prepared with a proper index
        /// for example CREATE CLUSTERED INDEX [Ix_CorrectionFactor-TreatmentUnitGUID] ON [dbo].[CorrectionFactor] ( [TreatmentUnitGUID] ) with default fill factor
        /// </summary>
        public void UpdateDatabaseWithBulkCopy(IDictionary<Guid, SpeciesCollection> corrFactors, CorrectionType corrType)
        {
            // Only inserts: existing rows are not looked up, so units that already hold factors of
            // this type get extra rows. Factors of exactly 1.0 are not written. Nothing is
            // committed here, so the caller must call CommitTransaction.
            try
            {
                var db = _db;
                var tx = _tx;
                var ds = new dsForest();

                ds.TreatmentUnit.Constraints.Remove("FK_StandObject_TreatmentUnit");
                ds.Relations.Remove("FK_StandObject_TreatmentUnit");
                // Dataset-level checks are turned off while rows are added. The server still
                // checks constraints because bulkCommit sets CheckConstraints.
                ds.EnforceConstraints = false;

                if (corrFactors.Count > 0 && corrFactors.Values.ElementAt(0) != null)
                {
                    foreach (var tuGuid in corrFactors.Keys)
                    {
                        foreach (var spGroup in SpeciesCollection.Keys)
                        {
                            var corrFactor = corrFactors[tuGuid][spGroup];
                            if (!corrFactor.Equals(1.0))
                            {
                                var newRow = ds.CorrectionFactor.NewCorrectionFactorRow();
                                newRow.CorrectionType = (int)corrType;
                                newRow.SpeciesGroup = (int)spGroup;
                                newRow.CorrectionFactor = corrFactor;
                                newRow.TreatmentUnitGuid = tuGuid;
                                ds.CorrectionFactor.AddCorrectionFactorRow(newRow);
                            }
                        }
                    }
                }

                bulkCommit((System.Data.SqlClient.SqlConnection)db.Connection, tx, ds.CorrectionFactor);
            }
            catch (Exception)
            {
                // On failure the whole manual session is ended: rolled back, flag cleared and
                // connection closed. Commit or Cancel afterwards has nothing left to act on.
                _tx?.Rollback();
                _tx = null;
                _manualTransaction = false;
                _db?.Close();
                throw;
            }
        }
        #endregion Class methods
    }
}

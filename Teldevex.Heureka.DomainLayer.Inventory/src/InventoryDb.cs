/*
 * Loads and saves one forest inventory in a relational database, and builds treatment units with
 * their prediction units, trees, dead trees and treatment history for modelling. Dataset work goes
 * through adapters that InitializeAdapters builds once and keeps. Fill, FillInventoryData and
 * CreateDataSet read tables through subsets of these adapters, and Update writes a whole dataset
 * back through all of them in one transaction. GetTreatmentUnit uses plain readers instead:
 * readTreatmentUnit runs first, then fillTreatmentUnit with getPredictionUnits, then
 * fillPredictionUnits. No connection is kept between calls; each database method gets one from
 * DBFactory and disposes it before returning, except getPredictionUnits, which uses its caller's.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    internal class InventoryDb
    {
        /* Mappningar:
         ------------------
         * Inventory => Inventory
         * StandObject => InventoryStandObject
	     * InvTreatmentUnit => InvTreatmentUnit
         * InvReferenceUnit => InvReferenceUnit
         * InvTree => TreeSample
         * InvReferenceUnitTree => ReferenceUnitTree
         */

        private readonly DBInfo _dbInfo;

        // Commands, InvPlantBi
        private DbCommand _selectInvPlantBiInventoryCommand;
        // Commands, InvPlantMain
        private DbCommand _selectInvPlantMainInventoryCommand;
        // Commands, InvReferenceUnit
        private DbCommand _selectInvReferenceUnitInventoryCommand;
        // Commands, InvReferenceUnitPlant
        private DbCommand _selectInvReferenceUnitPlantInventoryCommand;
        // Commands, InvReferenceUnitSiteData
        private DbCommand _selectInvReferenceUnitSiteDataInventoryCommand;
        // Commands, InvReferenceUnitTree
        private DbCommand _selectInvReferenceUnitTreeInventoryCommand;
        // Commands, InvSitePosition
        private DbCommand _selectInvSitePositionInventoryCommand;
        // Commands, InvTreatmentHistory
        private DbCommand _selectInvTreatmentHistoryInventoryCommand;
        // Commands, InvTreatmentUnit
        private DbCommand _selectInvTreatmentUnitInventoryCommand;
        // Commands, InvTree
        private DbCommand _selectInvTreeInventoryCommand;
        // Commands, InvTreeDead
        private DbCommand _selectInvTreeDeadInventoryCommand;
        // Commands, InvTreeSample
        private DbCommand _selectInvTreeSampleInventoryCommand;
        // Commands, Inventory
        private DbCommand _selectInventoryCommand;
        // Commands, StandObject
        private DbCommand _selectStandInventoryCommand;
        // Commands, InventoryTemplate
        private DbCommand _selectInventoryTemplateCommand;
        // Commands, InventoryPlot
        private DbCommand _selectStandObjectPlotCommand;
        //Commends, InvCorrectionFactor
        private DbCommand _selectInvCorrectionFactorCommand;

        // Adapters, InvPlantBi
        private DbDataAdapter _invPlantBiAdapter;
        // Adapters, InvPlantMain
        private DbDataAdapter _invPlantMainInventoryAdapter;
        // Adapters, InvReferenceUnit
        private DbDataAdapter _invReferenceUnitInventoryAdapter;
        // Adapters, InvReferenceUnitPlant
        private DbDataAdapter _invReferenceUnitPlantInventoryAdapter;
        // Adapters, InvReferenceUnitSiteData
        private DbDataAdapter _invReferenceUnitSiteDataInventoryAdapter;
        // Adapters, InvReferenceUnitTree
        private DbDataAdapter _invReferenceUnitTreeInventoryAdapter;
        // Adapters, InvSitePosition
        private DbDataAdapter _invSitePositionInventoryAdapter;
        // Adapters, InvTreatmentHistory
        private DbDataAdapter _invTreatmentHistoryInventoryAdapter;
        // Adapters, InvTreatmentUnit
        private DbDataAdapter _invTreatmentUnitInventoryAdapter;
        // Adapters, InvTree
        private DbDataAdapter _invTreeInventoryAdapter;
        // Adapters, InvTreeDead
        private DbDataAdapter _invTreeDeadInventoryAdapter;
        // Adapters, InvTreeSample
        private DbDataAdapter _invTreeSampleInventoryAdapter;
        //Adapters, invCorrectionFactor
        private DbDataAdapter _invCorrectionFactorAdapter;
        // Adapters, Inventory
        private DbDataAdapter _inventoryAdapter;
        // Adapters InventoryStandObject
        private DbDataAdapter _inventoryStandObjectAdapter;
        // Adapters InventoryTemplate
        private DbDataAdapter _inventoryTemplateAdapter;
        // Adapters InventoryPlot
        private DbDataAdapter _inventoryPlotAdapter;

        // Lists of adapters
        private List<DbDataAdapter> _bottomUpAdapters;
        /// <summary>
        /// Holds the same adapters as _bottomUpAdapters, but with parents before children, from
        /// Inventory down to the tree tables. Update binds connection and transaction through this
        /// list and uses it for inserts and modifications, and a non-null value tells
        /// InitializeAdapters that the build is done.
        /// </summary>
        private List<DbDataAdapter> _topDownAdapters;
        /// <summary>
        /// Only the InventoryStandObject and InventoryPlot adapters, in that order, read by Fill.
        /// </summary>
        private List<DbDataAdapter> _fillAdapters;
        /// <summary>
        /// The thirteen adapters from treatment units down to tree samples, which is
        /// _topDownAdapters without its first four entries; FillInventoryData reads through them.
        /// </summary>
        private List<DbDataAdapter> _fillInventoriedDataAdapters;
        /// <summary>
        /// Only the Inventory and InventoryTemplate adapters, through which CreateDataSet fills a
        /// new dataset.
        /// </summary>
        private List<DbDataAdapter> _loadAdapters;
        
        // Selects, InvPlantBi
        private const string _selectInvPlantBiInventory =
            "SELECT     InvPlantBi.* " +
            "FROM         InvPlantBi INNER JOIN " +
            "                      InvReferenceUnitPlant ON InvReferenceUnitPlant.ReferenceUnitPlantGuid = InvPlantBi.ReferenceUnitPlantGuid INNER JOIN " +
            "                      InvReferenceUnit ON InvReferenceUnitPlant.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0}) ORDER BY PlantId";
        
        // Selects, InvPlantMain
        private const string _selectInvPlantMainInventory =
            "SELECT     InvPlantMain.* " +
            "FROM         InvPlantMain INNER JOIN " +
            "                      InvReferenceUnitPlant ON InvReferenceUnitPlant.ReferenceUnitPlantGuid = InvPlantMain.ReferenceUnitPlantGuid INNER JOIN " +
            "                      InvReferenceUnit ON InvReferenceUnitPlant.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0}) ORDER BY PlantId";

        // Selects, InvReferenceUnit
        private const string _selectInvReferenceUnitInventory =
            "SELECT     InvReferenceUnit.* " +
            "FROM         InvReferenceUnit INNER JOIN InvTreatmentUnit ON " +
            "   InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0})";

        // Selects, InvReferenceUnitPlant
        private const string _selectInvReferenceUnitPlantInventory =
            "SELECT     InvReferenceUnitPlant.* " +
            "FROM         InvReferenceUnitPlant INNER JOIN " +
            "                      InvReferenceUnit ON InvReferenceUnitPlant.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0})";

        // Selects, InvReferenceUnitSiteData
        private const string _selectInvReferenceUnitSiteDataInventory =
            "SELECT     InvReferenceUnitSiteData.* " +
            "FROM         InvReferenceUnitSiteData INNER JOIN " +
            "                      InvReferenceUnit ON InvReferenceUnitSiteData.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0})";

        // Selects, InvReferenceUnitTree
        private const string _selectInvReferenceUnitTreeInventory =
            "SELECT     InvReferenceUnitTree.* " +
            "FROM         InvReferenceUnitTree INNER JOIN " +
            "                      InvReferenceUnit ON InvReferenceUnitTree.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0})";

        // Selects, InvSitePosition
        private const string _selectInvSitePositionInventory =
            "SELECT     InvSitePosition.* " +
            "FROM         InvSitePosition INNER JOIN " +
            "                      InvReferenceUnit ON InvSitePosition.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0}) ORDER BY Direction";

        // Selects, InvTreatmentHistory
        private const string _selectInvTreatmentHistoryInventory =
            "SELECT     InvTreatmentHistory.* " +
            "FROM         InvTreatmentHistory INNER JOIN " +
            "                      InvReferenceUnit ON InvTreatmentHistory.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0}) Order By YearsSinceTreatment";

        // Selects, InvTreatmentUnit
        const string _selectInvTreatmentUnitInventory =
            "SELECT     InvTreatmentUnit.* " +
            "FROM         InvTreatmentUnit " +
            "WHERE     (InventoryGuid = {0}) ORder By Description ";

        // Selects, InvTree
        const string _selectInvTreeInventory =
            "SELECT     InvTree.* " +
            "FROM         InvTree INNER JOIN " +
            "                      InvReferenceUnitTree ON InvReferenceUnitTree.ReferenceUnitTreeGuid = InvTree.ReferenceUnitTreeGuid INNER JOIN " +
            "                      InvReferenceUnit ON InvReferenceUnitTree.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0}) ORDER By TreeId";

        /// <summary>
        /// Correction factors hang directly on the treatment unit's stand object, so this select
        /// needs only the InvTreatmentUnit join to reach InventoryGuid, unlike the reference unit
        /// selects above.
        /// </summary>
        const string _selectInvCorrectionFactorInventory =
            "SELECT     InvCorrectionFactor.* " +
            "FROM         InvCorrectionFactor INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvCorrectionFactor.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0})";

        /// <summary>
        /// Becomes the DeleteCommand text of the correction factor adapter; a row is found by stand
        /// object, correction type and species group together, so these three columns act as its
        /// key.
        /// </summary>
        const string _deleteInvCorrectionFactor =
            "DELETE FROM    [InvCorrectionFactor] WHERE          (([InventoryStandObjectGUID] = @InventoryStandObjectGUID) AND            ([CorrectionType] = @CorrectionType) AND            ([SpeciesGroup] = @SpeciesGroup))";

        /// <summary>
        /// Becomes the UpdateCommand text; only CorrectionFactor is written, while the other three
        /// columns only locate the row.
        /// </summary>
        const string _updateInvCorrectionFactor =
            "UPDATE         [InvCorrectionFactor] SET            [CorrectionFactor] = @CorrectionFactor WHERE          (([InventoryStandObjectGUID] = @InventoryStandObjectGUID) AND            ([CorrectionType] = @CorrectionType) AND            ([SpeciesGroup] = @SpeciesGroup))";

        // Selects, InvTreeDead
        const string _selectInvTreeDeadInventory =
            "SELECT     InvTreeDead.* " +
            "FROM         InvTreeDead INNER JOIN " +
            "                      InvReferenceUnit ON InvTreeDead.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0}) ORDER By TreeId";

        // Selects, InvTreeSample
        const string _selectInvTreeSampleInventory =
            "SELECT     InvTreeSample.* " +
            "FROM         InvTreeSample INNER JOIN " +
            "                      InvReferenceUnitTree ON InvReferenceUnitTree.ReferenceUnitTreeGuid = InvTreeSample.ReferenceUnitTreeGuid INNER JOIN " +
            "                      InvReferenceUnit ON InvReferenceUnitTree.ReferenceUnitGuid = InvReferenceUnit.ReferenceUnitGuid INNER JOIN " +
            "                      InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvReferenceUnit.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0}) ORDER By TreeId";

        /// <summary>
        /// A one-table select from which the InventoryStandObject adapter is first built;
        /// InitializeAdapters afterwards swaps in _selectInventoryStandObject as the adapter's
        /// select command.
        /// </summary>
        const string _selectInventoryStandObjectAdapterBuildCommand =
            "SELECT     InventoryStandObject.* " +
            "FROM         InventoryStandObject " +
            "WHERE     (InventoryGuid = {0})";

        /// <summary>
        /// Reading select for InventoryStandObject. The LEFT JOINs add the stratum's
        /// RepresentativeArea and the stand's TotalArea and ProductiveArea, and these stay NULL
        /// when no matching stratum or stand row exists, so a stand object row is never dropped for
        /// lack of them.
        /// </summary>
        const string _selectInventoryStandObject =
            "SELECT     InventoryStandObject.*, StratumStandObject.RepresentativeArea, StandObject.TotalArea, StandObject.ProductiveArea " +
            "FROM         InventoryStandObject LEFT JOIN " +
            "              StratumStandObject ON InventoryStandObject.StandObjectGuid = StratumStandObject.StandObjectGuid " +
            "            AND InventoryStandObject.StratumGuid = StratumStandObject.StratumGuid LEFT JOIN " +
            "              StandObject ON InventoryStandObject.StandObjectGuid = StandObject.StandObjectGuid " +
            "WHERE     (InventoryGuid = {0})";

        /// <summary>
        /// Plots are reached through their inventory stand object, whose InventoryGuid selects
        /// them.
        /// </summary>
        const string _selectInventoryPlot = 
            "SELECT     InventoryPlot.* " +
            "FROM         InventoryPlot INNER JOIN " +
            "                      InventoryStandObject ON InventoryStandObject.InventoryStandObjectGuid = InventoryPlot.InventoryStandObjectGuid " +
            "WHERE     (InventoryGuid = {0})";

        /// <summary>
        /// Template rows come back sorted by COLUMNORDER.
        /// </summary>
        const string _selectInventoryTemplate = "SELECT     InventoryTemplate.* " +
            "FROM         InventoryTemplate " + 
            "WHERE     (InventoryGuid = {0}) " + 
            "ORDER BY COLUMNORDER";

        /// <summary>
        /// Selects the Inventory rows whose InventoryGuid matches the parameter.
        /// </summary>
        const string _selectInventory =
            "SELECT     Inventory.* " +
            "FROM         Inventory " +
            "WHERE     (InventoryGuid = {0})";

        /// <summary>
        /// Created on the first read of CachedForestManager and then reused for every treatment
        /// unit this instance builds.
        /// </summary>
        private ForestManager _cachedForestManager;

        /// <summary>
        /// Index of the TreatmentUnitGUID column in both treatment unit selects; that column holds
        /// InvTreatmentUnit.InventoryStandObjectGUID.
        /// </summary>
        private const int COLUMN_POSITION_TREATMENTUNITGUID = 0;

        /// <summary>
        /// Only stores the settings; no connection is opened and no adapter is built until a method
        /// needs one.
        /// </summary>
        internal InventoryDb(DBInfo db)
        {
            this._dbInfo = db;
        }

        /// <summary>
        /// Exposes the settings passed to the constructor, for example to Inventory.LoadInventory,
        /// which receives this instance.
        /// </summary>
        internal DBInfo DB => this._dbInfo;

        /// <summary>
        /// The SQL as this database takes it: PostgreSQL refuses SQL Server's [bracketed] names; there they
        /// go unquoted and fold to the lower case its tables and columns have.
        /// </summary>
        private string sql(string text) => _dbInfo.Provider == DbProvider.PostgreSQL ? text.Replace("[", "").Replace("]", "") : text;

        /// <summary>
        /// Writes every change in ds inside one ReadCommitted transaction, in three passes: deleted
        /// rows from the deepest table up, then added rows from Inventory down, then modified rows
        /// from Inventory down. Children are deleted first and parents inserted first, so foreign
        /// keys hold at each statement, and modifications run last so they may refer to rows added
        /// in the same call. Any failure other than a skipped foreign key insert rolls everything
        /// back and is rethrown.
        /// </summary>
        internal void Update(Guid inventoryGuid, InventoryDataSet ds)
        {
            // Builds the adapters on the first call only; inventoryGuid then only fills their
            // select parameters, which the write commands used here do not need.
            InitializeAdapters(inventoryGuid);
            // Declared before the try so that the catch and finally can tell whether a transaction
            // was ever begun.
            IDbTransaction tran = null;

            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                db.Open();
                // Under ReadCommitted, other sessions see none of the writes below until Commit.
                tran = db.BeginTransaction(IsolationLevel.ReadCommitted);

                // Bind adapters and transaction
                foreach (DbDataAdapter adapter in _topDownAdapters)
                {
                    // Bind adapter to database
                    db.SetConnection(adapter);
                    // Bind transaction to adapter
                    db.SetTransaction(adapter, tran);
                }

                // Start with the deepest level and update deleted rows
                foreach (DbDataAdapter adapter in _bottomUpAdapters)
                {
                    // The bottom-up list holds the same adapter objects as the top-down list, so
                    // they already carry the connection and transaction bound above.
                    // TableMappings[0].DataSetTable names the dataset table each adapter writes,
                    // so every adapter needs at least one mapping. Select with an empty filter, an
                    // empty sort and DataViewRowState.Deleted returns just the deleted rows of
                    // that table.
                    DataRow[] rows = ds.Tables[adapter.TableMappings[0].DataSetTable].Select("", "", DataViewRowState.Deleted);
                    adapter.Update(rows);
                }

                // Topdown for all added
                foreach (DbDataAdapter adapter in _topDownAdapters)
                {
                    // Added rows are sent one at a time, so a single failing row can be passed
                    // over while the rest of the table is still written. For example, with rows A,
                    // B and C where B breaks a foreign key, A and C are inserted and B is skipped.
                    foreach (DataRow row in ds.Tables[adapter.TableMappings[0].DataSetTable].Select("", "", DataViewRowState.Added))
                    {
                        try
                        {
                            // Each call sends exactly one row through the adapter's insert command
                            // on the shared transaction.
                            adapter.Update(new DataRow[] { row });
                        }
                        // Rows violating a foreign key constraint are skipped
                        catch (SqlException e)
                        {
                            // Only this error number from SqlClient is tolerated. A SqlException
                            // with any other number, and any other exception type, is rethrown and
                            // rolls back the whole transaction.
                            if (e.Number == 547) // foreign key constraint
                            {
                                continue;
                            }
                            throw;
                        }
                    }

                }

                // Topdown for all updated
                foreach (DbDataAdapter adapter in _topDownAdapters)
                {
                    // ModifiedCurrent returns only rows in the Modified state; rows handled by the
                    // insert pass were in the Added state and do not show up here.
                    DataRow[] rows = ds.Tables[adapter.TableMappings[0].DataSetTable].Select("", "", DataViewRowState.ModifiedCurrent);
                    adapter.Update(rows);
                }

                // Reached only when all three passes have finished without an exception that
                // escaped.
                tran.Commit();
            }
            catch
            {
                if (tran != null)
                {
                    // Undoes every pass, including rows the adapters have already sent in this
                    // call.
                    tran.Rollback();
                }
                throw;
            }
            finally
            {
                // The ended transaction is taken off the kept adapters' commands: SqlClient forgets
                // it by itself, SQLite's commands keep it and refuse the next connection.
                foreach (DbDataAdapter adapter in _topDownAdapters)
                {
                    db.SetTransaction(adapter, null);
                }
                if (tran != null)
                {
                    tran.Dispose();
                }
                if (db != null)
                {
                    db.Close();
                }
            }

        }

        /// <summary>
        /// Fill dataset with tables for a specific inventory
        /// </summary>
        /// <param name="inventoryGuid"></param>
        /// <param name="ds"></param>
        internal void Fill(Guid inventoryGuid, InventoryDataSet ds)
        {
            // Reads the inventory's stand objects and plots into ds, on top of whatever the
            // dataset already holds.
            InitializeAdapters(inventoryGuid);
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                db.Open();
                // Adapters are read in list order, stand objects before plots.
                // MissingSchemaAction.AddWithKey makes Fill add any columns the dataset table
                // lacks, together with primary key information, for example the three area columns
                // of the joined stand object select if the table has none. With a key in place, a
                // fetched row that matches an existing key overwrites that row instead of being
                // added twice.
                foreach (DbDataAdapter adapter in _fillAdapters)
                {
                    // Each adapter is bound to this call's connection, because the connection it
                    // was built with was closed at the end of InitializeAdapters.
                    db.SetConnection(adapter);
                    // Set Missing schema action to AddWithKey
                    adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    // The parameter is set on every call because the adapters are built once and
                    // keep the guid they were built with; without this line, a later call for
                    // another inventory would read the first inventory's rows.
                    adapter.SelectCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                    // Fill table
                    adapter.Fill(ds);
                }
                db.Close();
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }
        }

        /// <summary>
        /// Does the same as Fill, but over the thirteen adapters from treatment units down to tree
        /// samples, with parents read before children.
        /// </summary>
        internal void FillInventoryData(Guid inventoryGuid, InventoryDataSet ds)
        {
            InitializeAdapters(inventoryGuid);
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                db.Open();
                foreach (DbDataAdapter adapter in _fillInventoriedDataAdapters)
                {
                    db.SetConnection(adapter);
                    // Set Missing schema action to AddWithKey
                    adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    // Set again on every call, for the same reason as in Fill: the shared adapters
                    // keep the guid they were first built with.
                    adapter.SelectCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                    // Fill table
                    adapter.Fill(ds);
                }
                db.Close();
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }
        }

        /// <param name="inventoryGuid">Guid for inventory</param>
        /// <returns>A dataset</returns>
        internal InventoryDataSet CreateDataSet(Guid inventoryGuid)
        {
            // Unlike Fill and FillInventoryData, this method starts from an empty
            // InventoryDataSet, reads only the Inventory and InventoryTemplate tables, and leaves
            // each adapter's MissingSchemaAction as it already is.
            InitializeAdapters(inventoryGuid);
            InventoryDataSet ds = new InventoryDataSet();
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                db.Open();
                foreach (DbDataAdapter adapter in _loadAdapters)
                {
                    db.SetConnection(adapter);
                    adapter.SelectCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                    adapter.Fill(ds);
                }
                db.Close();
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }
            // The caller owns the returned dataset; this instance keeps no reference to it.
            return ds;
        }

        internal IList<Inventory> GetInventories()
        {
            // Collects every inventory in the database, the most recently modified first; each one
            // is loaded through Inventory.LoadInventory with this instance and the description of
            // its stratification.
            List<Inventory> inventories = new List<Inventory>();
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" SELECT Inventory.InventoryGUID, Stratification.Description FROM Inventory");
                // The LEFT JOIN keeps inventories that have no stratification; for them the
                // description column comes back NULL and becomes an empty string below.
                sbSql.AppendLine(" LEFT JOIN Stratification ON Inventory.StratificationGuid = Stratification.StratificationGuid");
                sbSql.AppendLine(" ORDER BY Inventory.[ModifiedDate] DESC");

                db.Open();
                // Passed through sql() because of the bracketed ModifiedDate, which PostgreSQL
                // would refuse.
                using (IDataReader reader = db.BuildDbCommand(sql(sbSql.ToString())).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Get InventoryGuid and stratification description
                        var description = reader.IsDBNull(1) ? String.Empty : reader.GetString(1);
                        // Load the inventory object
                        var inv = Inventory.LoadInventory(this, reader.GetGuid(0), description);

                        // Add it to list
                        inventories.Add(inv);
                    }
                    reader.Close();
                }
                db.Close();
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }

            // Empty when the Inventory table has no rows.
            return inventories;
        }

        // Set it when needed...
        private ForestManager CachedForestManager
        {
            get
            {
                // Lazy: the manager is made on the first read, and the same object then goes to
                // every TreatmentUnit this instance builds.
                if (_cachedForestManager == null)
                {
                    _cachedForestManager = new ForestManager(_dbInfo);
                }
                return _cachedForestManager;
            }
        }

        internal TreatmentUnit GetTreatmentUnit(Guid treatmentUnitGuid)
        {
            // The guid goes into the SQL text as an upper-case quoted literal, the same form
            // createReferenceUnitList uses. readTreatmentUnit appends further conditions to this
            // string for its correction factor reads.
            string whereCondition = $" WHERE InvTreatmentUnit.InventoryStandObjectGuid='{treatmentUnitGuid.ToString().ToUpperInvariant()}'";
            TreatmentUnit treatmentUnit = readTreatmentUnit(whereCondition);
            // readTreatmentUnit returns null when no InvTreatmentUnit row has this guid; null is
            // then returned without any further query.
            if (treatmentUnit != null)
            {
                fillTreatmentUnit(treatmentUnit);

                // Add the trees to the prediction units
                SortedDictionary<Guid, List<PredictionUnit>> referenceUnits = new SortedDictionary<Guid, List<PredictionUnit>>();
                // Groups the prediction units by reference unit, because tree, dead tree and
                // history rows carry a reference unit guid rather than a cell guid. For example,
                // cells C1 and C2 of reference unit R give R → [C1, C2], and each row for R is
                // later given to both. The SortedDictionary keeps its keys in ascending order, and
                // that becomes the order of the guids in the IN lists built later.
                foreach (PredictionUnit pu in treatmentUnit.PredictionUnits)
                {
                    if (referenceUnits.ContainsKey(pu.ReferenceUnitGuid))
                    {
                        referenceUnits[pu.ReferenceUnitGuid].Add(pu);
                    }
                    else
                    {
                        var preds = new List<PredictionUnit>();
                        preds.Add(pu);
                        referenceUnits.Add(pu.ReferenceUnitGuid, preds);
                    }
                }
                // Passes 1 as maxPeriods, whereas fillTreatmentUnit passed treatmentUnit.MaxPeriod
                // when it created the prediction units.
                fillPredictionUnits(1, referenceUnits);
            }

            return treatmentUnit;
        }

        /// <summary>
        /// SQL Server form of the treatment unit select. Column 0 is the inventory stand object
        /// guid, which COLUMN_POSITION_TREATMENTUNITGUID points at. NEWID() gives each row a new
        /// AreaGuid, and Date is July 1 of the inventory year, so 2015 gives 2015-07-01. The text
        /// has no WHERE of its own, so the caller's condition is appended straight after the last
        /// join.
        /// </summary>
        private static readonly string SqlSelectInvTreatmentUnit =
    " SELECT InvTreatmentUnit.InventoryStandObjectGUID as TreatmentUnitGUID, InvTreatmentUnit.Area, InvTreatmentUnit.Description, " +
    " Newid() as AreaGuid, NULL as OwnerType,  " +
    " DATEFROMPARTS(InvTreatmentUnit.InventoryYear, 7, 1) as Date, InvTreatmentUnit.AreaFactor, Cast(0 as bit) as IsSamplePlot, Cast(0 as bit) as IsCircular, " +
    " StandObject.StandObjectGuid, NULL, NULL, GIS_Polygon_New.Shape " +
    " FROM InvTreatmentUnit " +
    " LEFT JOIN InventoryStandObject ON InvTreatmentUnit.InventoryStandObjectGuid = InventoryStandObject.InventoryStandObjectGuid " +
    " LEFT JOIN StandObject ON InventoryStandObject.StandObjectGuid = StandObject.StandObjectGuid " +
    " LEFT JOIN StandObject soOverstorey ON StandObject.StandObjectGuid = soOverstorey.ParentStandObjectGuid " +
    " LEFT JOIN GIS_Polygon_New ON InventoryStandObject.StandObjectGuid = GIS_Polygon_New.TreatmentUnitGuid ";

        /// <summary>
        /// SqlSelectInvTreatmentUnit on SQLite and PostgreSQL, which have neither SQL Server's NEWID() and DATEFROMPARTS
        /// nor the GIS_Polygon_New table: the same columns, the area guid a parameter, no shape.
        /// </summary>
        private static readonly string SqlSelectInvTreatmentUnitSqlite =
    " SELECT InvTreatmentUnit.InventoryStandObjectGUID as TreatmentUnitGUID, InvTreatmentUnit.Area, InvTreatmentUnit.Description, " +
    " @p0 as AreaGuid, NULL as OwnerType, date(InvTreatmentUnit.InventoryYear || '-07-01') as Date, InvTreatmentUnit.AreaFactor, " +
    " FALSE as IsSamplePlot, FALSE as IsCircular, StandObject.StandObjectGuid, NULL, NULL, NULL " +
    " FROM InvTreatmentUnit " +
    " LEFT JOIN InventoryStandObject ON InvTreatmentUnit.InventoryStandObjectGuid = InventoryStandObject.InventoryStandObjectGuid " +
    " LEFT JOIN StandObject ON InventoryStandObject.StandObjectGuid = StandObject.StandObjectGuid ";

        /// <summary>
        /// Reads the treatment unit, including correction factors.
        /// </summary>
        private TreatmentUnit readTreatmentUnit(string whereCondition)
        {
            // Correction factors
            CorrectionFactorDictionary correctionFactorHeight = readCorrectionFactors(whereCondition + " AND CorrectionType <= 2");
            // Both correction factor reads reuse the treatment unit condition and split the rows
            // by stored type: types up to 2 go to the height dictionary and higher types to the
            // volume dictionary. Each read opens and closes its own connection before the one
            // below is opened.
            CorrectionFactorDictionary correctionFactorVolume = readCorrectionFactors(whereCondition + " AND CorrectionType > 2");
            // Dummy
            CorrectionFactorDictionary correctionFactorDiameterGrowth = new CorrectionFactorDictionary();

            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                TreatmentUnit treatmentUnit = null;
                db.Open();
                // True for every provider other than MsSql, so PostgreSQL also gets the SQLite
                // text. That text has no bracketed names, so it needs no sql() pass.
                bool sqlite = _dbInfo.Provider != DbProvider.MsSql;
                DbCommand command = sqlite ? db.BuildDbCommand(SqlSelectInvTreatmentUnitSqlite + whereCondition, "@p0") : db.BuildDbCommand(SqlSelectInvTreatmentUnit + whereCondition);
                if (sqlite)
                {
                    // Binds @p0 to a new guid made on the client, which becomes AreaGuid the way
                    // NEWID() does in the SQL Server text. In this text the date is built as
                    // InventoryYear || '-07-01', so 2015 gives date('2015-07-01').
                    db.SetParams(command, Guid.NewGuid());
                }
                using (IDataReader reader = command.ExecuteReader())
                {
                    // Only the first row is read, and any further rows the joins produce are
                    // ignored; when there is no row, treatmentUnit stays null and null is
                    // returned.
                    if (reader.Read())
                    {
                        Guid standObjectGuid = reader.GetGuid(COLUMN_POSITION_TREATMENTUNITGUID);

                        // The value passed is the inventory stand object guid from column 0, which
                        // is the key getStandObjectData uses to filter InvTreatmentUnit.
                        StandObjectData standObjectData = getStandObjectData(standObjectGuid);
                        treatmentUnit = new TreatmentUnit(1, reader, correctionFactorHeight, correctionFactorVolume, correctionFactorDiameterGrowth, standObjectData, CachedForestManager);
                    }
                    reader.Close();
                }
                db.Close();
                // Returned from inside the try; the finally block still disposes the connection.
                return treatmentUnit;
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }
        }
        

        /// <summary>
        /// Fills the StandObject data for an inventory stand object.
        /// </summary>
        /// <param name="invStandObjectGuid"></param>
        /// <returns></returns>
        private StandObjectData getStandObjectData(Guid invStandObjectGuid)
        {
            // Looks up the StandObject row behind the treatment unit through InventoryStandObject
            // and, when one is found, its overstorey layer row from a new ForestManager. With no
            // match, both rows stay null and StandObjectData is built from nulls alone.
            dsForest dsForest = new Teldevex.Heureka.DomainLayer.Forest.DB.dsForest();

            dsForest.StandObjectRow standObjectRow = null;
            dsForest.StandObjectRow standObjectLayerRow = null;
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // These are INNER JOINs, unlike the LEFT JOINs of the treatment unit select, so a
                // treatment unit without an inventory stand object or a stand object yields no row
                // here.
                sbSql.AppendLine("SELECT StandObject.*")
                    .AppendLine("FROM InvTreatmentUnit")
                    .AppendLine("INNER JOIN InventoryStandObject ON InvTreatmentUnit.InventoryStandObjectGuid = InventoryStandObject.InventoryStandObjectGuid")
                    .AppendLine("INNER JOIN StandObject ON InventoryStandObject.StandObjectGuid = StandObject.StandObjectGuid")
                    .AppendFormat("WHERE InvTreatmentUnit.InventoryStandObjectGUID = '{0}'", invStandObjectGuid.ToString().ToUpperInvariant());

                db.Open();
                // The FK_StandRegister_StandObject constraint and relation are removed from this
                // private dataset first, so StandObject rows can be filled without the rows that
                // constraint refers to; while enforced, such a constraint makes Fill reject any
                // row that lacks its parent.
                dsForest.StandObject.Constraints.Remove("FK_StandRegister_StandObject");
                dsForest.Relations.Remove("FK_StandRegister_StandObject");
                // The text goes to BuildDbAdapter without sql(), as it contains no bracketed
                // names; the adapter fills dsForest, and its StandObject table is read below.
                db.BuildDbAdapter(sbSql.ToString()).Fill(dsForest);
            }
            finally
            {
                db.Close();
                ((IDisposable)db).Dispose();
            }
            // When the join returns several rows, only the first is used.
            if (dsForest.StandObject.Rows.Count > 0)
            {
                standObjectRow = dsForest.StandObject[0];
                standObjectLayerRow = new ForestManager(_dbInfo).GetStandObjectOverstoreyLayer(standObjectRow.StandObjectGuid);
            }

            StandObjectData standObjectData = new StandObjectData(
                standObjectRow,
                standObjectLayerRow,
                null,
                null);

            return standObjectData;
        }
                
        /// <summary>
        /// Fills the treatment unit with prediction units and their site positions
        /// </summary>
        /// <param name="treatmentUnit"></param>
        private void fillTreatmentUnit(TreatmentUnit treatmentUnit)
        {
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                db.Open();
                #region where statments
                // The prediction unit condition requires both a tree cell and a reference unit.
                // The main select LEFT JOINs both from InvTreatmentUnit, so without this condition
                // a treatment unit that has none would still give a row with NULL guids. The
                // unit's OriginalTreatmentUnitGuid goes in as an upper-case literal.
                StringBuilder whereCondition = new StringBuilder();
                whereCondition.Append(" WHERE InvTreatmentUnit.InventoryStandObjectGUID='");
                whereCondition.Append(treatmentUnit.OriginalTreatmentUnitGuid.ToString().ToUpperInvariant());
                whereCondition.Append("' AND ");
                whereCondition.Append(" InvReferenceUnitTree.[ReferenceUnitTreeGUID] IS NOT NULL AND ");
                whereCondition.Append(" InvReferenceUnit.[ReferenceUnitGUID] IS NOT NULL ");
                StringBuilder whereConditionSitePosition = new StringBuilder();
                whereConditionSitePosition.Append(" WHERE InvTreatmentUnit.InventoryStandObjectGUID='");
                whereConditionSitePosition.Append(treatmentUnit.OriginalTreatmentUnitGuid.ToString().ToUpperInvariant());
                whereConditionSitePosition.Append("' AND ");
                // Site positions inner join their tree rows, so only the reference unit condition
                // is needed for them; rows lacking a code SitePosition reads (the field file import
                // stores no position type) are left out.
                whereConditionSitePosition.Append(" InvReferenceUnit.[ReferenceUnitGUID] IS NOT NULL ");
                whereConditionSitePosition.Append(" AND InvReferenceUnitSiteData.[PositionTypeCode1] IS NOT NULL ");
                whereConditionSitePosition.Append(" AND InvReferenceUnitSiteData.[Direction] IS NOT NULL ");
                whereConditionSitePosition.Append(" AND InvTreatmentUnit.[MaturityClassCode] IS NOT NULL ");
                #endregion
                string whereConditionString = whereCondition.ToString();
                string whereConditionSitePositionSting = whereConditionSitePosition.ToString();
                // getPredictionUnits works on this method's open connection and passes
                // treatmentUnit.MaxPeriod to each PredictionUnit it creates.
                PredictionUnitCollection plots = getPredictionUnits(db, treatmentUnit, whereConditionString, whereConditionSitePositionSting, treatmentUnit.MaxPeriod);
                db.Close();

                // Update the treatment unit
                treatmentUnit.SetPredictionUnitsWithoutInitialization(plots);
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }
        }

        /// <summary>
        /// Collects the prediction units for a treatment unit, one per cell, together with their site positions
        /// </summary>
        private PredictionUnitCollection getPredictionUnits(DBBase db, TreatmentUnit treatmentUnit, string whereCondition, string whereConditionSitePosition, int maxPeriods)
        {
            PredictionUnitCollection plots = new PredictionUnitCollection();
            DbCommand cmdPred = null;
            DbCommand cmdSitePos = null;
            try
            {
                // Indexes the units by cell guid, which is the ReferenceUnitTreeGUID column. A
                // cell that appears twice is kept once, as its first row in PlotNr order, and the
                // index also lets the site position rows find their unit.
                Dictionary<Guid, PredictionUnit> plotsByCell = new Dictionary<Guid, PredictionUnit>();
                string orderBy = " ORDER BY InvReferenceUnit.[PlotNr]";
                // The condition sits between the select and the GROUP BY, and ORDER BY comes last.
                // sql() is applied to the whole text because both the select and the conditions
                // use bracketed names.
                cmdPred = db.BuildDbCommand(sql(SqlSelectInvPredictionUnit + whereCondition + SqlSelectInvPredictionUnitGroupBy + orderBy));
                // The site position select has no GROUP BY, so its condition is simply appended at
                // the end.
                cmdSitePos = db.BuildDbCommand(sql(SqlSelectInvPosition + whereConditionSitePosition));

                using (IDataReader reader = cmdPred.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PredictionUnit pu = new PredictionUnit(maxPeriods, treatmentUnit, reader);
                        if (!plotsByCell.ContainsKey(pu.CellGuid))
                        {
                            plotsByCell.Add(pu.CellGuid, pu);
                            plots.Add(pu);
                        }
                    }
                    reader.Close();
                }

                // Now, fetch the site positions
                using (IDataReader reader = cmdSitePos.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Guid cellGuid = reader.GetGuid(0);
                        // Site positions whose cell is not among the prediction units are skipped;
                        // a unit receives one position for each matching row, so it may get
                        // several.
                        if (plotsByCell.ContainsKey(cellGuid))
                        {
                            SitePosition sitePosition = new SitePosition(reader);
                            plotsByCell[cellGuid].SiteData.GetPositions().Add(sitePosition);
                        }
                    }
                    reader.Close();
                }
            }
            finally
            {
                if (cmdPred != null)
                {
                    cmdPred.Dispose();
                }
                if (cmdSitePos != null)
                {
                    cmdSitePos.Dispose();
                }
            }

            return plots;
        }


        /// <summary>
        /// Returns one row per tree cell of each reference unit, joined to its site data, plot and
        /// county. ImpedimentPercentage is scaled to a fraction, so 25 becomes 0.25, and PlotArea
        /// is the area of a circle with radius PlotRadiusTree, so a radius of 10 gives about
        /// 314.16. The plot is matched on PlotNrOriginal when that is set and on PlotNr otherwise,
        /// so PlotNr 3 with PlotNrOriginal 7 joins plot 7.
        /// </summary>
        private static readonly string SqlSelectInvPredictionUnit =
            " SELECT " +
            " InvReferenceUnitTree.[ReferenceUnitTreeGUID] AS CellGUID, InvReferenceUnit.[ReferenceUnitGUID] AS ReferenceUnitGUID, " +
            " InvReferenceUnit.[TCordEast] AS GPSEast, InvReferenceUnit.[TCordNorth] AS GpsNorth, InventoryPlot.[County] AS DirectCountyCode,  " +
            " InventoryPlot.[Latitude] AS Latitude, InventoryPlot.[Altitude] AS Altitude, InvReferenceUnit.[SiteIndex] AS SiteIndex, " +
            " InvReferenceUnitSiteData.[DominantSpeciesCode] AS DominantSpeciesCode, InvReferenceUnit.[ImpedimentPercentage] * 0.01 as ImpedimentPercentage, " +
            " NULL AS MeanAgeTotal," +
        "InvReferenceUnitTree.[MeanAgeBreastHeight] AS MeanAgeBreastHeight," +
        "InvReferenceUnitTree.[EvenAgedCode] AS EvenAgedCode, " +
            " InvReferenceUnitSiteData.[Peat] AS Peat, InvReferenceUnitSiteData.[SoilMoistCode] AS SoilMoistCode, " +
            " InvReferenceUnitSiteData.[VegetationTypeCode] AS VegetationTypeCode, 1 AS PlotTypeCode, " +
            " InvTreatmentUnit.[PlotRadiusTree] * InvTreatmentUnit.[PlotRadiusTree] * pi() AS PlotArea, " +
            " InvReferenceUnitSiteData.[Ditch] AS Ditch, InvReferenceUnit.[TotalBasalArea] as TotalBasalArea, NULL as FieldEstimatedBasalArea, " +
            " County.[Region] AS Region, NULL AS MeanDiameterArithmetic, NULL AS MeanHeightArithmetic, InventoryPlot.[DistanceToCoast] AS DistanceToCoast, " +
            " InvReferenceUnitSiteData.[LaterW] As GroundWaterCode, InvReferenceUnit.[ClimateCode] AS ClimateCode, InvReferenceUnit.[PlotNr] AS Description, " +
            " InvReferenceUnit.[InventoryStandObjectGUID] As TreatmentUnitGUID, InvReferenceUnitSiteData.[GroundLayerCode] AS GroundLayerCode, " +
            " InvReferenceUnitSiteData.[TextureCode] AS TextureCode, NULL AS Stems, NULL AS DataTypeCode, " +
            " InvReferenceUnitSiteData.[Split] AS Split, 2 AS CoordinateTypeCode, StandObject.[MaturityClass] AS MaturityClassCode, NULL AS SeedTrees, " +
            " NULL AS SiteIndexH, NULL AS Humidity, InvReferenceUnitSiteData.[DamagePercentage] as Damage, " +
            " NULL AS IpakRegion, NULL AS PartOfSweden, NULL AS Martime, NULL AS Continental, NULL AS Coast, NULL AS Region5, " +
            " NULL AS Gotland, NULL AS SouthEast, NULL AS DataOrigin, NULL AS RegenerationProposal, " +
            " InvReferenceUnitSiteData.[Slope] AS Slope, InvReferenceUnitSiteData.[Direction] AS SlopeDirection, InvReferenceUnitSiteData.[SoilDepth] AS SoilDepth, NULL AS SiteIndex2, " +
            " NULL AS SiteIndexManagement, " +
            " NULL AS SiteIndexBestMethod, " +
            " NULL AS Surface, " +
            " NULL AS SoilBearingCapacity " +
            " FROM InvTreatmentUnit " +
            " LEFT JOIN InvReferenceUnit ON " +
            " InvReferenceUnit.[InventoryStandObjectGUID] = InvTreatmentUnit.[InventoryStandObjectGUID] " +
            " LEFT JOIN InvReferenceUnitSiteData ON " +
            " InvReferenceUnitSiteData.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID] " +
            " LEFT JOIN InvReferenceUnitTree ON " +
            " InvReferenceUnitTree.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID] " +
            " LEFT JOIN InventoryStandObject ON InventoryStandObject.InventoryStandObjectGuid = InvTreatmentUnit.InventoryStandObjectGuid " +
            " LEFT JOIN StandObject ON " +
            " StandObject.[StandObjectGUID] = InventoryStandObject.[StandObjectGUID]" +
            " LEFT JOIN InventoryPlot ON InvReferenceUnit.InventoryStandObjectGUID = InventoryPlot.InventoryStandObjectGUID " +
            " AND InventoryPlot.PlotId = CASE WHEN InvReferenceUnit.PlotNrOriginal IS NULL THEN InvReferenceUnit.PlotNr ELSE InvReferenceUnit.PlotNrOriginal END" +
            " LEFT JOIN County ON County.[DirectCountyCode] = StandObject.[CountyCode] ";

        /// <summary>
        /// Every non-aggregated expression of the select must appear here, written the same way,
        /// including the two computed ones; a column added to SqlSelectInvPredictionUnit needs its
        /// expression added here as well. Grouping also collapses identical rows that the joins may
        /// repeat.
        /// </summary>
        private static readonly string SqlSelectInvPredictionUnitGroupBy =
            " GROUP BY InvReferenceUnitTree.[ReferenceUnitTreeGUID], InvReferenceUnit.[ReferenceUnitGUID], " +
            " InvReferenceUnit.[TCordEast], InvReferenceUnit.[TCordNorth], InventoryPlot.[County], " +
            " InventoryPlot.[Latitude], InventoryPlot.[Altitude], InvReferenceUnit.[SiteIndex], " +
            " InvReferenceUnitSiteData.[DominantSpeciesCode], InvReferenceUnit.[ImpedimentPercentage] * 0.01, " +
            " StandObject.[MeanAge]," +
        "InvReferenceUnitTree.[MeanAgeBreastHeight], InvReferenceUnitTree.[EvenAgedCode] ," +
        " InvReferenceUnitSiteData.[Peat], InvReferenceUnitSiteData.[SoilMoistCode], " +
            " InvReferenceUnitSiteData.[VegetationTypeCode], " +
            " InvTreatmentUnit.[PlotRadiusTree] * InvTreatmentUnit.[PlotRadiusTree] * pi(), " +
            " InvReferenceUnitSiteData.[Ditch], InvReferenceUnit.[TotalBasalArea], " +
            " County.[Region], InventoryPlot.[DistanceToCoast], InvReferenceUnitSiteData.[LaterW], " +
            " InvReferenceUnit.[ClimateCode], InvReferenceUnit.[PlotNr], InvTreatmentUnit.[Description], " +
            " InvReferenceUnit.[InventoryStandObjectGUID], InvReferenceUnitSiteData.[GroundLayerCode], " +
            " InvReferenceUnitSiteData.[TextureCode], " +
            " InvReferenceUnitSiteData.[Split], StandObject.[MaturityClass], " +
            " InvReferenceUnit.[SiteIndex], InvReferenceUnitSiteData.[DamagePercentage], " +
            " InvReferenceUnitSiteData.[Slope], InvReferenceUnitSiteData.[SoilDepth], " +
            " InvReferenceUnitSiteData.[Direction]";

        /// <summary>
        /// Live tree select. Column 9 is the reference unit guid that fillPredictionUnits reads by
        /// position, so the column order must stay as it is. In this select Stems is 1 and Height
        /// and Age are NULL. The INNER JOIN to SpeciesType drops any tree whose species code has no
        /// SpeciesType row, and YCoordinate is read as GPSEast, XCoordinate as GPSNorth.
        /// </summary>
        private static readonly string SqlSelectInvTree =
            " SELECT TreeGUID, SpeciesCode, Diameter, 1 AS Stems, TypeCode, CAST(YCoordinate AS FLOAT) AS GPSEast, CAST(XCoordinate AS FLOAT) AS GPSNorth, " +
            " SpeciesType.SpeciesGroup,NULL AS Height, InvReferenceUnitTree.[ReferenceUnitGUID] AS ReferenceUnitGUID, " +
            " InvTree.[TreeId] AS OriginalId, NULL AS Age, NULL AS TreeOrigin " +
            " FROM InvTree INNER JOIN SpeciesType ON SpeciesType.Species=InvTree.SpeciesCode " +
            " INNER JOIN InvReferenceUnitTree ON " +
            " InvReferenceUnitTree.[ReferenceUnitTreeGUID] = InvTree.[ReferenceUnitTreeGUID] ";

        /// <summary>
        /// Same column order as SqlSelectInvTree, with the reference unit guid in column 9, but it
        /// takes the sample tree's own Height and Age.
        /// </summary>
        private static readonly string SqlSelectInvTreeSample =
            " SELECT TreeSampleGUID, SpeciesCode, Diameter, 1 AS Stems, TypeCode, CAST(YCoordinate AS FLOAT) AS GPSEast, CAST(XCoordinate AS FLOAT) AS GPSNorth, " +
            " SpeciesType.SpeciesGroup, Height, InvReferenceUnitTree.[ReferenceUnitGUID] AS ReferenceUnitGUID, " +
            " InvTreeSample.[TreeId] AS OriginalId, Age, NULL AS TreeOrigin " +
            " FROM InvTreeSample INNER JOIN SpeciesType ON SpeciesType.Species=InvTreeSample.SpeciesCode " +
            " INNER JOIN InvReferenceUnitTree ON " +
            " InvReferenceUnitTree.[ReferenceUnitTreeGUID] = InvTreeSample.[ReferenceUnitTreeGUID] ";

        /// <summary>
        /// Dead tree select with the reference unit guid in column 1. It has no
        /// InvReferenceUnitTree join, so its IN list is built without a table prefix.
        /// </summary>
        private static readonly string SqlSelectInvDeadTree =
            " SELECT InvTreeDead.[TreeDeadGUID], InvTreeDead.[ReferenceUnitGUID],  " +
            " InvTreeDead.[SpeciesCode], NULL AS Height, " +
            " InvTreeDead.[Diameter], InvTreeDead.[Stems], InvTreeDead.[Position], InvTreeDead.[DecayClass], InvTreeDead.[HeightToBreak], " +
            " InvTreeDead.[TopDiameter1], InvTreeDead.[TopDiameter2], InvTreeDead.[TopDiameter3], InvTreeDead.[TopDiameter4], " +
            " InvTreeDead.[PartLength1], InvTreeDead.[PartLength2], InvTreeDead.[PartLength3], InvTreeDead.[PartLength4], " +
            " InvTreeDead.[TreeId] AS OriginalId,  SpeciesType.SpeciesGroup  " +
            " FROM InvTreeDead  " +
            " INNER JOIN SpeciesType ON InvTreeDead.SpeciesCode = SpeciesType.Species ";

        /// <summary>
        /// History rows, with the reference unit guid in column 0; Extent is always NULL.
        /// </summary>
        private static readonly string SqlSelectInvTreatmentHistory =
            " SELECT InvTreatmentHistory.[ReferenceUnitGUID], InvTreatmentHistory.[TreatmentTypeCode], " +
            " InvTreatmentHistory.[YearsSinceTreatment], NULL AS Extent " +
            " FROM InvTreatmentHistory ";

        /// <summary>
        /// Columns 0 to 3 are type, species group, species and factor, the order in which
        /// readCorrectionFactors reads them. The InvTreatmentUnit join lets a caller's condition on
        /// InvTreatmentUnit columns apply.
        /// </summary>
        private static readonly string SqlInvSelectCorrectionFactor =
            " SELECT InvCorrectionFactor.CorrectionType,InvCorrectionFactor.SpeciesGroup,InvCorrectionFactor.SpeciesCode,InvCorrectionFactor.CorrectionFactor " +
            " FROM InvCorrectionFactor " +
            " INNER JOIN InvTreatmentUnit ON InvTreatmentUnit.InventoryStandObjectGuid = InvCorrectionFactor.InventoryStandObjectGuid ";

        /// <summary>
        /// Appended after the IN list only when selectTreeSample is false. It starts with AND, so
        /// it needs the WHERE that the IN list begins with.
        /// </summary>
        private static readonly string SqlNoSampleTrees =
            " AND InvTree.IsSampleTree = 0 ";

        /// <summary>
        /// Site position rows, keyed by the cell guid in column 0, which matches the CellGUID of
        /// the prediction unit select. The INNER JOINs keep only cells that have site data, and
        /// Distance is always NULL.
        /// </summary>
        private static readonly string SqlSelectInvPosition =
            " SELECT InvReferenceUnitTree.[ReferenceUnitTreeGUID] AS CellGuid, " +
            " InvReferenceUnitSiteData.[PositionTypeCode1] AS PositionTypeCode, " +
            " InvReferenceUnitSiteData.[Direction] AS Direction, " +
            " InvTreatmentUnit.[MaturityClassCode] AS MaturityClassCode, " +
            " NULL AS Distance " +
            "  FROM InvTreatmentUnit " +
            " INNER JOIN InvReferenceUnit ON " +
            " InvReferenceUnit.[InventoryStandObjectGUID] = InvTreatmentUnit.[InventoryStandObjectGUID] " +
            " INNER JOIN InvReferenceUnitSiteData ON " +
            " InvReferenceUnitSiteData.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID] " +
            " INNER JOIN InvReferenceUnitTree ON " +
            " InvReferenceUnitTree.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID] ";

        /// <summary>
        /// Reads the correction factors
        /// </summary>
        /// <param name="whereCondition"></param>
        /// <returns></returns>
        private CorrectionFactorDictionary readCorrectionFactors(string whereCondition)
        {
            // Builds a dictionary keyed by species. Several rows for one species share one
            // CorrectionFactor, and each row sets either its height field or its volume field,
            // depending on its folded type.
            CorrectionFactorDictionary correctionFactors = new CorrectionFactorDictionary();

            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                db.Open();
                // The caller's condition follows the join, so it may test InvTreatmentUnit columns
                // as well as CorrectionType.
                using (IDataReader reader = db.BuildDbCommand(SqlInvSelectCorrectionFactor + whereCondition).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Folds the stored type onto 1 or 2: (1-1)%2+1 = 1, (2-1)%2+1 = 2,
                        // (3-1)%2+1 = 1 and (4-1)%2+1 = 2. Types 1 and 3 therefore end up as the
                        // same CorrectionType, and types 2 and 4 as the other.
                        CorrectionType correctionType = (CorrectionType)(((int)reader.GetInt32(0) - 1) % 2 + 1);
                        SpeciesGroupCode speciesGroup = (SpeciesGroupCode)reader.GetInt32(1);
                        SpeciesCode species;
                        if (!reader.IsDBNull(2))
                        {
                            species = (SpeciesCode)reader.GetInt32(2);
                        }
                        else
                        {
                            // A row with a NULL species is keyed by the species
                            // SpeciesCodeConverter returns for its group, so it shares an entry
                            // with any row that names that species.
                            species = SpeciesCodeConverter.GetSpeciesCode(speciesGroup);
                        }
                        double correctionFactor = reader.GetDouble(3);
                        CorrectionFactor cf;
                        if (!correctionFactors.ContainsKey(species))
                        {
                            cf = new CorrectionFactor();
                            correctionFactors.Add(species, cf);
                        }
                        else
                        {
                            cf = correctionFactors[species];
                        }
                        // When two rows set the same field for one species, the row read later
                        // wins, and the select has no ORDER BY.
                        switch (correctionType)
                        {
                            case CorrectionType.TreeHeight:
                                cf.CorrFactorHeightCalculated = correctionFactor;
                                break;
                            case CorrectionType.TreeFormHeight:
                                cf.CorrFactorVolumeCalculated = correctionFactor;
                                break;
                        }
                    }
                }
                db.Close();
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }

            return correctionFactors;
        }

        /// <param name="maxPeriods">Antal simuleringar, dvs. max 13</param>
        /// <param name="referenceUnits">SortedDictionary with list of prediction units.
        /// The key is reference unit guid</param>
        private void fillPredictionUnits(int maxPeriods, SortedDictionary<Guid, List<PredictionUnit>> referenceUnits)
        {
            // Extract reference unit guids
            List<Guid> guids = new List<Guid>();
            foreach (Guid guid in referenceUnits.Keys)
            {
                guids.Add(guid);
            }
            // Builds two IN lists over the same guids: the tree select needs the
            // InvReferenceUnitTree prefix, while the dead tree and history selects take the bare
            // column name. With no reference units both lists are empty strings, so the queries
            // run without a WHERE, no row matches a key, and nothing is added.
            string refGuidsForTrees = createReferenceUnitList(guids, "InvReferenceUnitTree");
            string refGuidsForDeadTree = createReferenceUnitList(guids);

            foreach (var puList in referenceUnits.Values)
            {
                foreach (PredictionUnit item in puList)
                {
                    // Each unit gets new Trees, PreviousTreatments and DeadTrees collections,
                    // replacing any set before, and Trees stays in BeginInit until the end of this
                    // method.
                    item.Trees = new TreeCollection(item);
                    item.Trees.BeginInit();
                    item.PreviousTreatments = new TreatmentCollection(item.TreatmentUnit, maxPeriods);
                    item.DeadTrees = new List<DeadTree>();
                }
            }
            DBBase db = DBFactory.GetDB(_dbInfo);

            try
            {
                db.Open();

                // Prepare sql commands
                string[] selects = new string[] { SqlSelectInvTree };
                // Because this is true, SqlNoSampleTrees is never appended, and the tree select
                // also reads trees flagged as sample trees.
                bool selectTreeSample = true;

                // The array holds one select, so the loop body, including the dead tree and
                // history reads below, runs once.
                foreach (string selectStatement in selects)
                {
                    using (IDbCommand cmdProd = db.BuildCommandTextNoParameter(sql(selectStatement + refGuidsForTrees + (!selectTreeSample ? SqlNoSampleTrees : ""))))
                    {
                        // NOTE: Use 60 intead of 30 secs (default is 30) !!!
                        // Add to avoid SQL timeout exception (on old data base)!
                        cmdProd.CommandTimeout = 60;
                        using (IDataReader reader = cmdProd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Which reference unit are we dealing with?
                                Guid referenceUnitGuid = reader.GetGuid(9);

                                // The reference unit guid comes from column 9, where both tree
                                // selects put it, and rows for units not in the dictionary are
                                // skipped. One Tree is built from the row for each prediction unit
                                // of that reference unit.
                                if (referenceUnits.ContainsKey(referenceUnitGuid))
                                {
                                    // NOTE/OBS: We create a new tree object for each prediction unit, so we won't use the same
                                    // Every prediction have its own copy.
                                    foreach (PredictionUnit pu in referenceUnits[referenceUnitGuid])
                                    {
                                        var tree = new Tree(maxPeriods, pu, reader);
                                        // Saplings in small prediction units are handled slightly differently...
                                        // These are trees less than 4 cm. In small prediction units these are not stored in the PredictionUnit.Trees collection
                                        // but instead in the SiteData.Saplings collection.
                                        if (pu.Before.PlotType == PlotTypes.Saplings && tree.Diameter < 4.0)
                                        {
                                            // The tree's stems are added to the sapling count of
                                            // its species group; for example, a group holding 5
                                            // and a row with 1 stem give 6.
                                            SpeciesCollection specColl = pu.SiteData.Saplings;
                                            SpeciesGroupCode sc = tree.SpeciesGroup;
                                            specColl[sc] = specColl[sc] + tree.Stems;
                                        }
                                        else
                                        {
                                            // Check if tree is a stand and has more than 1 tree
                                            if (tree.TreeCategory == TreeCategoryType.Tree && tree.Stems > 1.0)
                                            {
                                                // Calcualte number of trees in stand
                                                var numStands = (int)(tree.Stems + 0.5);
                                                // A multi-stem row becomes that many single-stem
                                                // trees, rounded half up. Stems 2.6 gives (int)3.1 =
                                                // 3, so Stems is set to 1, the loop adds two clones
                                                // and the original is the third tree. Stems 1.4
                                                // gives 1, so no clone is made and the tree keeps
                                                // Stems 1. Stems is set before any clone is taken,
                                                // so every clone comes from the one-stem tree.
                                                tree.Stems = 1.0F;
                                                while (numStands > 1)
                                                {
                                                    numStands--;
                                                    pu.Trees.Add(tree.Clone());
                                                }
                                            }
                                            // Add tree to collection
                                            pu.Trees.Add(tree);
                                        }

                                    }
                                }
                            }
                            reader.Close();
                        }
                    }

                    // Dead trees for the same reference units: each row, matched through column 1,
                    // becomes one DeadTree for every prediction unit of its reference unit.
                    using (IDbCommand cmdProd = db.BuildCommandTextNoParameter(sql(SqlSelectInvDeadTree + refGuidsForDeadTree)))
                    {
                        cmdProd.CommandTimeout = 60;
                        using (IDataReader reader = cmdProd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Guid referenceUnitGuid = reader.GetGuid(1);

                                if (referenceUnits.ContainsKey(referenceUnitGuid))
                                {
                                    foreach (PredictionUnit pu in referenceUnits[referenceUnitGuid])
                                    {
                                        pu.DeadTrees.Add(new DeadTree(pu, reader));
                                    }
                                }
                            }
                            reader.Close();
                        }
                    }

                    // Runs after the tree read, so each unit already holds its trees when its
                    // dominant species is worked out below.
                    using (IDbCommand cmdHistory = db.BuildCommandTextNoParameter(sql(SqlSelectInvTreatmentHistory + refGuidsForDeadTree)))
                    {
                        cmdHistory.CommandTimeout = 60;
                        using (IDataReader reader = cmdHistory.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Guid referenceUnitGuid = reader.GetGuid(0);

                                if (referenceUnits.ContainsKey(referenceUnitGuid))
                                {
                                    foreach (PredictionUnit pu in referenceUnits[referenceUnitGuid])
                                    {
                                        // The dominant species is computed again for every history
                                        // row and every unit, and the result goes with the row
                                        // into PreviousTreatments.
                                        var sc = DominantSpecies.GetDominantSpeciesFromPredictionUnit(pu, 800);
                                        pu.PreviousTreatments.Add(reader, sc);
                                    }
                                }
                            }
                            reader.Close();
                        }
                    }
                }

                db.Close();
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }

            // Reached only when every query has succeeded; after an exception this loop is
            // skipped.
            foreach (var puList in referenceUnits.Values)
            {
                foreach (PredictionUnit item in puList)
                {
                    item.Initialized = true;
                    // Closes the BeginInit opened before the reads, once all trees have been
                    // added.
                    item.Trees.EndInit();
                }
            }
        }

        /// <summary>
        /// Creates a part of a where clause - e.g WHERE [ReferenceUnitGuid] IN ('1234', '5678', ... )
        /// </summary>
        /// <param name="referenceUnits">List of guids</param>
        /// <returns>Where clause</returns>
        private static string createReferenceUnitList(List<Guid> referenceUnits)
        {
            // Leaves the column name without a table prefix.
            return createReferenceUnitList(referenceUnits, null);
        }

        private static string createReferenceUnitList(List<Guid> referenceUnits, string tableName)
        {
            // Early out
            if (referenceUnits.Count == 0)
            {
                // Empty input gives no WHERE at all rather than an empty IN ().
                return "";
            }

            StringBuilder sb = new StringBuilder();

            // Starts on a new line so the clause stays apart from the select text it is appended
            // to.
            sb.AppendLine();
            sb.Append("WHERE ");
            // A null or empty table name leaves the column name unqualified.
            if (tableName != null && tableName != "")
            {
                sb.Append(tableName).Append(".");
            }
            sb.Append("[ReferenceUnitGuid] IN (");
            for (int index = 0; index < referenceUnits.Count; index++)
            {
                if (index > 0)
                {
                    sb.Append(", ");
                }
                // Guids are written as quoted strings inside the IN list; for example, two guids
                // give IN ('a', 'b').
                // In upper case, as the databases store a guid (SQLite compares text by case).
                sb.AppendFormat("'{0}'", referenceUnits[index].ToString().ToUpperInvariant());
            }
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// Initialize adapters for faster fetching
        /// </summary>
        /// <param name="inventoryGuid"></param>
        private void InitializeAdapters(Guid inventoryGuid)
        {
            // Runs once per instance: once the lists exist, later calls return here even for
            // another inventoryGuid, and the callers reset the select parameter themselves. The
            // lists are assigned only after the try, so a failure while building leaves
            // _topDownAdapters null and the next call builds everything again.
            if (_topDownAdapters != null)
                return;

            // This connection is used only while the commands and adapters are built and is closed
            // at the end; each later operation binds its adapters to a connection of its own.
            DBBase db = DBFactory.GetDB(this._dbInfo);
            try
            {
                db.Open();

                // Setup adapters

                // InvPlantBi
                _selectInvPlantBiInventoryCommand = db.BuildDbCommand(_selectInvPlantBiInventory, "@InventoryGuid");
                // Every table follows the same three steps: build the select command, passing the
                // parameter name @InventoryGuid with the text's {0} slot; set the parameter to
                // inventoryGuid; and build an adapter over the command.
                _selectInvPlantBiInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invPlantBiAdapter = db.BuildDbAdapter(_selectInvPlantBiInventoryCommand);
                // InvPlantMain
                _selectInvPlantMainInventoryCommand = db.BuildDbCommand(_selectInvPlantMainInventory, "@InventoryGuid");
                _selectInvPlantMainInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invPlantMainInventoryAdapter = db.BuildDbAdapter(_selectInvPlantMainInventoryCommand);
                // InvReferenceUnit
                _selectInvReferenceUnitInventoryCommand = db.BuildDbCommand(_selectInvReferenceUnitInventory, "@InventoryGuid");
                _selectInvReferenceUnitInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invReferenceUnitInventoryAdapter = db.BuildDbAdapter(_selectInvReferenceUnitInventoryCommand);
                // InvReferenceUnitPlant
                _selectInvReferenceUnitPlantInventoryCommand = db.BuildDbCommand(_selectInvReferenceUnitPlantInventory, "@InventoryGuid");
                _selectInvReferenceUnitPlantInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invReferenceUnitPlantInventoryAdapter = db.BuildDbAdapter(_selectInvReferenceUnitPlantInventoryCommand);
                // InvReferenceUnitSiteData
                _selectInvReferenceUnitSiteDataInventoryCommand = db.BuildDbCommand(_selectInvReferenceUnitSiteDataInventory, "@InventoryGuid");
                _selectInvReferenceUnitSiteDataInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invReferenceUnitSiteDataInventoryAdapter = db.BuildDbAdapter(_selectInvReferenceUnitSiteDataInventoryCommand);
                // InvReferenceUnitTree
                _selectInvReferenceUnitTreeInventoryCommand = db.BuildDbCommand(_selectInvReferenceUnitTreeInventory, "@InventoryGuid");
                _selectInvReferenceUnitTreeInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invReferenceUnitTreeInventoryAdapter = db.BuildDbAdapter(_selectInvReferenceUnitTreeInventoryCommand);
                // InvSitePosition
                _selectInvSitePositionInventoryCommand = db.BuildDbCommand(_selectInvSitePositionInventory, "@InventoryGuid");
                _selectInvSitePositionInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invSitePositionInventoryAdapter = db.BuildDbAdapter(_selectInvSitePositionInventoryCommand);
                // InvTreatmentHistory
                _selectInvTreatmentHistoryInventoryCommand = db.BuildDbCommand(_selectInvTreatmentHistoryInventory, "@InventoryGuid");
                _selectInvTreatmentHistoryInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invTreatmentHistoryInventoryAdapter = db.BuildDbAdapter(_selectInvTreatmentHistoryInventoryCommand);
                // InvTreatmentUnit
                _selectInvTreatmentUnitInventoryCommand = db.BuildDbCommand(_selectInvTreatmentUnitInventory, "@InventoryGuid");
                _selectInvTreatmentUnitInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invTreatmentUnitInventoryAdapter = db.BuildDbAdapter(_selectInvTreatmentUnitInventoryCommand);
                // InvTree
                _selectInvTreeInventoryCommand = db.BuildDbCommand(_selectInvTreeInventory, "@InventoryGuid");
                _selectInvTreeInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invTreeInventoryAdapter = db.BuildDbAdapter(_selectInvTreeInventoryCommand);
                // InvTreeDead
                _selectInvTreeDeadInventoryCommand = db.BuildDbCommand(_selectInvTreeDeadInventory, "@InventoryGuid");
                _selectInvTreeDeadInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invTreeDeadInventoryAdapter = db.BuildDbAdapter(_selectInvTreeDeadInventoryCommand);
                // InvTreeSample
                _selectInvTreeSampleInventoryCommand = db.BuildDbCommand(_selectInvTreeSampleInventory, "@InventoryGuid");
                _selectInvTreeSampleInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invTreeSampleInventoryAdapter = db.BuildDbAdapter(_selectInvTreeSampleInventoryCommand);
                // Inventory
                _selectInventoryCommand = db.BuildDbCommand(_selectInventory, "@InventoryGuid");
                _selectInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _inventoryAdapter = db.BuildDbAdapter(_selectInventoryCommand);
                //InvCorrectionFactor
                _selectInvCorrectionFactorCommand = db.BuildDbCommand(_selectInvCorrectionFactorInventory, "@InventoryGuid");
                _selectInvCorrectionFactorCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _invCorrectionFactorAdapter = db.BuildDbAdapter(_selectInvCorrectionFactorCommand);
                // Replaces the delete and update text of the correction factor adapter with the
                // keyed statements above, run through sql() so that PostgreSQL gets them without
                // brackets; the insert command stays as BuildDbAdapter made it.
                _invCorrectionFactorAdapter.DeleteCommand.CommandText = sql(_deleteInvCorrectionFactor);
                _invCorrectionFactorAdapter.UpdateCommand.CommandText = sql(_updateInvCorrectionFactor);

                //StandObject
                _selectStandInventoryCommand = db.BuildDbCommand(_selectInventoryStandObjectAdapterBuildCommand, "@InventoryGuid");
                _selectStandInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                // The adapter is built over the one-table InventoryStandObject select first, so
                // whatever BuildDbAdapter derives from the select text it receives refers to that
                // table alone; only afterwards is the joined select with the area columns swapped
                // in.
                _inventoryStandObjectAdapter = db.BuildDbAdapter(_selectStandInventoryCommand);
                // Overwrite the select command
                _selectStandInventoryCommand = db.BuildDbCommand(_selectInventoryStandObject, "@InventoryGuid");
                _selectStandInventoryCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                // Only SelectCommand changes here; the adapter's other commands stay as
                // BuildDbAdapter made them.
                _inventoryStandObjectAdapter.SelectCommand = _selectStandInventoryCommand;

                // Inventory Template
                _selectInventoryTemplateCommand = db.BuildDbCommand(_selectInventoryTemplate, "@InventoryGuid");
                _selectInventoryTemplateCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _inventoryTemplateAdapter = db.BuildDbAdapter(_selectInventoryTemplateCommand);

                // InventoryPlot
                _selectStandObjectPlotCommand = db.BuildDbCommand(_selectInventoryPlot, "@InventoryGuid");
                _selectStandObjectPlotCommand.Parameters["@InventoryGuid"].Value = inventoryGuid;
                _inventoryPlotAdapter = db.BuildDbAdapter(_selectStandObjectPlotCommand);

                db.Close();
            }
            finally
            {
                if (db != null)
                {
                    ((IDisposable)db).Dispose();
                }
            }

            // Parent tables come first: Inventory, template, stand objects and plots, then
            // treatment units, reference units and their correction factors, site data, cells and
            // plants, and last the tree tables. Update inserts and modifies in this order, so a
            // new parent row exists before any child that refers to it; a new table must be placed
            // after the tables it refers to.
            _topDownAdapters = new List<DbDataAdapter>();
            _topDownAdapters.Add(_inventoryAdapter);
            _topDownAdapters.Add(_inventoryTemplateAdapter);
            _topDownAdapters.Add(_inventoryStandObjectAdapter);
            _topDownAdapters.Add(_inventoryPlotAdapter);
            _topDownAdapters.Add(_invTreatmentUnitInventoryAdapter);
            _topDownAdapters.Add(_invReferenceUnitInventoryAdapter);
            _topDownAdapters.Add(_invCorrectionFactorAdapter);
            _topDownAdapters.Add(_invReferenceUnitSiteDataInventoryAdapter);
            _topDownAdapters.Add(_invReferenceUnitTreeInventoryAdapter);
            _topDownAdapters.Add(_invReferenceUnitPlantInventoryAdapter);
            _topDownAdapters.Add(_invPlantBiAdapter);
            _topDownAdapters.Add(_invPlantMainInventoryAdapter);
            _topDownAdapters.Add(_invSitePositionInventoryAdapter);
            _topDownAdapters.Add(_invTreatmentHistoryInventoryAdapter);
            _topDownAdapters.Add(_invTreeInventoryAdapter);
            _topDownAdapters.Add(_invTreeDeadInventoryAdapter);
            _topDownAdapters.Add(_invTreeSampleInventoryAdapter);

            // The same seventeen adapters in reverse, children first, for the delete pass of
            // Update.
            _bottomUpAdapters = new List<DbDataAdapter>();
            for (int index = _topDownAdapters.Count - 1; index >= 0; index--)
            {
                _bottomUpAdapters.Add(_topDownAdapters[index]);
            }

            _fillAdapters = new List<DbDataAdapter>();
            _fillAdapters.Add(_inventoryStandObjectAdapter);
            _fillAdapters.Add(_inventoryPlotAdapter);

            _fillInventoriedDataAdapters = new List<DbDataAdapter>();
            _fillInventoriedDataAdapters.Add(_invTreatmentUnitInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invReferenceUnitInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invCorrectionFactorAdapter);
            _fillInventoriedDataAdapters.Add(_invReferenceUnitSiteDataInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invReferenceUnitTreeInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invReferenceUnitPlantInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invPlantBiAdapter);
            _fillInventoriedDataAdapters.Add(_invPlantMainInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invSitePositionInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invTreatmentHistoryInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invTreeInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invTreeDeadInventoryAdapter);
            _fillInventoriedDataAdapters.Add(_invTreeSampleInventoryAdapter);

            _loadAdapters = new List<DbDataAdapter>();
            _loadAdapters.Add(_inventoryAdapter);
            _loadAdapters.Add(_inventoryTemplateAdapter);
        }
    }
}

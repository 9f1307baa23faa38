/*
 * Loads and saves one stratification and its related rows through cached data adapters and a
 * StratificationDataSet. The first call to Update, Fill or CreateDataSet builds ten select
 * commands, each with its own adapter, and sorts the adapters into four ordered lists. Later calls
 * reuse those adapters, but each call opens its own DBBase from DBFactory and attaches the
 * adapters to it. CreateDataSet loads the stratification and its two contingency tables, and Fill
 * adds its domains, strata and stand objects with the tables those domains use. Update writes
 * deletions child-first, then inserts and changes parent-first, all in one transaction, while
 * GetStratifications and GetStratification read rows directly and flag stratifications that an
 * Inventory row refers to.
 */
using Teldevex.Heureka.BaseLayer.DbHandling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
    /// <summary> 
    /// <para>Handle database connections for the Stratification module.</para>
    /// </summary>
    internal class StratificationDb
    {
        #region Fields
        /// <summary>
        /// Connection description; every method builds a fresh DBBase from it, so no connection
        /// outlives a single call.
        /// </summary>
        private DBInfo _dbInfo;
        private DbCommand _selectClassDescriptionForStratificationCommand;
        private DbCommand _selectContingencyTableForStratificationCommand;
        private DbCommand _selectContingencyTableCellForStratificationCommand;
        private DbCommand _selectClassDescriptionForDomainsCommand;
        private DbCommand _selectContingencyTableForDomainsCommand;
        private DbCommand _selectContingencyTableCellForDomainsCommand;
        private DbCommand _selectStratificationCommand;
        private DbCommand _selectStratificationDomainCommand;
        private DbCommand _selectStratumCommand;
        private DbCommand _selectStratumStandObjectCommand;
        /// <summary>
        /// Adapters over the commands above; the three ...ForDomains adapters appear only in
        /// _fillAdapters, so Update never writes through them.
        /// </summary>
        private DbDataAdapter _classDescriptionForStratificationAdapter;
        private DbDataAdapter _contingencyTableForStratificationAdapter;
        private DbDataAdapter _contingencyTableCellForStratificationAdapter;
        private DbDataAdapter _classDescriptionForDomainsAdapter;
        private DbDataAdapter _contingencyTableForDomainsAdapter;
        private DbDataAdapter _contingencyTableCellForDomainsAdapter;
        private DbDataAdapter _stratificationAdapter;
        private DbDataAdapter _stratificationDomainAdapter;
        private DbDataAdapter _stratumAdapter;
        private DbDataAdapter _stratumStandObjectAdapter;
        /// <summary>
        /// The same adapter objects as _topDownAdapters in reverse order, used for deletes so child
        /// rows go before the rows they point to.
        /// </summary>
        private List<DbDataAdapter> _bottomUpAdapters;
        /// <summary>
        /// Parent-first order: class descriptions, contingency tables, stratification, domains,
        /// strata, stand objects, then cells.
        /// </summary>
        private List<DbDataAdapter> _topDownAdapters;
        /// <summary>
        /// Adapters Fill runs: domain-related class descriptions, tables and cells, plus domains,
        /// strata and stand objects.
        /// </summary>
        private List<DbDataAdapter> _fillAdapters;
        /// <summary>
        /// Adapters CreateDataSet runs: the stratification row with its own contingency tables,
        /// their classes and cells.
        /// </summary>
        private List<DbDataAdapter> _loadAdapters;
        #endregion
        #region Sql select statements
        private const string _selectClassDescriptionForStratification = "SELECT     ClassDescription.* "+
															"FROM       ClassDescription INNER JOIN "+
                                                            "ContingencyTable ON ClassDescription.ClassGuid = ContingencyTable.RowClassGuid OR "+
                                                                "ClassDescription.ClassGuid = ContingencyTable.ColumnClassGuid INNER JOIN "+
                                                                "Stratification ON ContingencyTable.TableGuid = Stratification.NoOfPlotsTableGuid OR "+
                                                               "ContingencyTable.TableGuid = Stratification.PlotRadiusTableGuid "+
																"WHERE     (Stratification.StratificationGuid = {0})";


		/// <summary>
		/// The contingency tables named by the stratification's NoOfPlotsTableGuid or
		/// PlotRadiusTableGuid.
		/// </summary>
		private const string _selectContingencyTableForStratification ="SELECT     ContingencyTable.* "+
															"FROM       ContingencyTable INNER JOIN "+
                                                            "Stratification ON ContingencyTable.TableGuid = Stratification.NoOfPlotsTableGuid OR " +
                                                                "ContingencyTable.TableGuid = Stratification.PlotRadiusTableGuid "+
                                                                "WHERE     (Stratification.StratificationGuid = {0})";

		/// <summary>
		/// Cells of those same tables, reached by joining each cell to its table and the table to
		/// the stratification.
		/// </summary>
		private const string _selectCellForStratification = "SELECT     ContingencyTableCell.* "+
															"FROM       ContingencyTableCell INNER JOIN "+
															"ContingencyTable ON ContingencyTableCell.TableGuid = ContingencyTable.TableGuid INNER JOIN "+
                                                            "Stratification ON ContingencyTable.TableGuid = Stratification.NoOfPlotsTableGuid OR " +
                                                                "ContingencyTable.TableGuid = Stratification.PlotRadiusTableGuid " +
                                                                "WHERE     (Stratification.StratificationGuid = {0})";

		/// <summary>
		/// Same pattern as the stratification version, but it reaches tables through
		/// StratificationDomain.TableGuid, so it covers the tables of every domain of the
		/// stratification.
		/// </summary>
		private const string _selectClassDescriptionForDomains ="SELECT     ClassDescription.* "+
															"FROM       ClassDescription INNER JOIN "+
                                                            "ContingencyTable ON ClassDescription.ClassGuid = ContingencyTable.RowClassGuid OR " +
                                                                "ClassDescription.ClassGuid = ContingencyTable.ColumnClassGuid INNER JOIN "+
                                                                "StratificationDomain ON ContingencyTable.TableGuid = StratificationDomain.TableGuid "+
                                                                "WHERE     (StratificationDomain.StratificationGuid = {0})";


		/// <summary>
		/// Tables referenced by any domain of the stratification.
		/// </summary>
		private const string _selectContingencyTableForDomains ="SELECT     ContingencyTable.* "+
															"FROM       ContingencyTable INNER JOIN "+
                                                            "StratificationDomain ON ContingencyTable.TableGuid = StratificationDomain.TableGuid "+
                                                                "WHERE     (StratificationDomain.StratificationGuid = {0})";

		/// <summary>
		/// Cells of the tables referenced by the stratification's domains.
		/// </summary>
		private const string _selectCellForDomains = "SELECT     ContingencyTableCell.* "+
															"FROM       ContingencyTableCell INNER JOIN "+
															"ContingencyTable ON ContingencyTableCell.TableGuid = ContingencyTable.TableGuid INNER JOIN " +
                                                            "StratificationDomain ON ContingencyTable.TableGuid = StratificationDomain.TableGuid " +
                                                                "WHERE     (StratificationDomain.StratificationGuid = {0})";

		/// <summary>
		/// At most one row, keyed by the stratification guid.
		/// </summary>
		private const string _selectStratification = "SELECT Stratification.* "+
															"FROM Stratification " +
															"WHERE (Stratification.StratificationGuid = {0})";
		
		/// <summary>
		/// Sorted by PriorityNo, so the domains arrive in the DataSet in priority order.
		/// </summary>
		private const string _selectStratificationDomain = "SELECT StratificationDomain.* "+
															"FROM StratificationDomain "+
                                                            "WHERE (StratificationDomain.StratificationGuid = {0}) " +
                                                            "ORDER BY StratificationDomain.PriorityNo";

		/// <summary>
		/// Strata of every domain of the stratification, sorted by StratumNo.
		/// </summary>
		private const string _selectStratum = "SELECT Stratum.* "+
									"FROM Stratum INNER JOIN "+
                                      "StratificationDomain ON StratificationDomain.StratificationDomainGuid = Stratum.StratificationDomainGuid " +
                                      "WHERE (StratificationDomain.StratificationGuid = {0}) "+
                                      "ORDER BY Stratum.StratumNo";


		/// <summary>
		/// Stand objects two joins away from the stratification: stand object to stratum to domain.
		/// </summary>
		private const string _selectStratumStandObject = "SELECT StratumStandObject.* "+
						"FROM StratumStandObject INNER JOIN "+
                       "Stratum ON StratumStandObject.StratumGuid = Stratum.StratumGuid INNER JOIN " +
                       "StratificationDomain ON StratificationDomain.StratificationDomainGuid = Stratum.StratificationDomainGuid " +
						   "WHERE (StratificationDomain.StratificationGuid = {0})";
		#endregion
		#region Constructors        
		/// <summary>
		/// Only stores the connection description; no database work happens until a method runs.
		/// </summary>
		internal StratificationDb( DBInfo db )
        {
            _dbInfo = db;
        }

        #endregion
        #region Properties

        internal DBInfo DB
        {
            get { return _dbInfo; }
        }

		#endregion
		#region public methods 
		/// <summary>
        /// <para>Updates the database with changes made to the StratificationDataSet.</para>
        /// </summary>
        /// <param name="stratificationGuid">Guid of the Stratification</param>
        /// <param name="ds">The StratificationDataSet</param>
		internal void Update(Guid stratificationGuid, StratificationDataSet ds)
		{
			// Adapters are built once per instance, so the guid passed here only counts on the
			// first call.
			initializeAdapters( stratificationGuid );
 
			IDbTransaction trans = null;
			DBBase db = DBFactory.GetDB( _dbInfo );
			try
			{
				db.Open();
				// One transaction spans all three passes, so a failure in any pass rolls back
				// every earlier write.
				trans = db.BeginTransaction(IsolationLevel.ReadCommitted);

				// Connection and transaction are attached once here; _bottomUpAdapters holds the
				// same objects, so it is covered too.
				foreach(DbDataAdapter da in _topDownAdapters)
				{
					db.SetConnection(da);
					db.SetTransaction(da, trans);
				}

				// Deletes run child-first: cells, stand objects, strata, domains, stratification,
				// contingency tables, class descriptions.
				foreach(DbDataAdapter da in _bottomUpAdapters)
				{
					// first : removed rows
					DataRow[] drc = ds.Tables[da.TableMappings[0].DataSetTable].Select("","",DataViewRowState.Deleted);
					// ContinueUpdateOnError lets the remaining deletes run when one row fails; the
					// error is recorded on the row, and any error but a concurrency violation is thrown below.
					da.ContinueUpdateOnError = true;
					da.Update(drc);
					// delete of rows that have already been deleted should not cause a rollback of the transaction
					foreach (DataRow dr in drc) 
						if (dr.HasErrors && dr.RowError.Contains("Concurrency violation")) 
							dr.ClearErrors(); 
						else if (dr.HasErrors)
							throw new DataException(dr.RowError);
					// Restores the default so the insert and modify passes stop at the first
					// failing row.
					da.ContinueUpdateOnError = false;
				}

				// Parent-first, so a row exists before rows that point to it. CurrentRows covers
				// unchanged, added and modified rows, and the adapter sends only the added and
				// modified ones.
				foreach(DbDataAdapter da in _topDownAdapters)
				{
					// next:	inserted rows
					DataRow[] dri = ds.Tables[da.TableMappings[0].DataSetTable].Select("","",DataViewRowState.CurrentRows);
					da.Update(dri);
				}

				// Runs in parent-first order again, over rows still in the ModifiedCurrent state.
				foreach(DbDataAdapter da in _topDownAdapters)
				{
					// next:	modified rows
					DataRow[] drm = ds.Tables[da.TableMappings[0].DataSetTable].Select("","",DataViewRowState.ModifiedCurrent);
					da.Update(drm);

				}

				// Committed only after all three passes have succeeded.
				trans.Commit();
			}
			catch 
			{
				// trans is still null if Open or BeginTransaction threw, so there is nothing to
				// roll back.
				if(trans != null)
					trans.Rollback();
				// Rethrows the original exception after the rollback, keeping its stack trace.
				throw;
			}
			finally
			{
				// The ended transaction is taken off the kept adapters' commands: SqlClient forgets
				// it by itself, SQLite's commands keep it and refuse the next connection.
				foreach(DbDataAdapter da in _topDownAdapters)
					db.SetTransaction(da, null);
				if(trans != null)
					trans.Dispose();
				if(db != null)
					db.Close();
			}
		}

		/// <summary>
        /// <para>Fill the StratificationDataSet with data from the database.</para>
        /// <para>Use the method CreateDataSet, in order to create the DataSet before calling Fill.</para>
        /// </summary>
        /// <param name="stratificationGuid">Guid of the Stratification</param>
        /// <param name="ds">The StratificationDataSet</param>
		internal void Fill(Guid stratificationGuid, StratificationDataSet ds)
		{
			// Shares the cached adapters with Update and CreateDataSet.
			initializeAdapters( stratificationGuid );

			DBBase db = DBFactory.GetDB( _dbInfo );
			try
			{
				db.Open();

				// Order: class descriptions, tables, domains, strata, stand objects, cells. The
				// cached commands keep the guid from their first build, so the value is set again
				// on every call.
				foreach( DbDataAdapter da in _fillAdapters )
				{
					db.SetConnection(da);
					// insert stmmguids into select commands
					da.SelectCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;

					// Rows are added to the DataSet tables named by the adapter's table mappings.
					da.Fill(ds);
				}

				// Closed explicitly on success; the finally block disposes on every path,
				// including when Fill throws.
				db.Close();
			}
			finally
			{
				if (db != null)
					db.Dispose();
			}
		}

		/// <summary>
		/// Returns a new DataSet holding the stratification row, its two contingency tables, their
		/// class descriptions and cells; domain data is left for Fill.
		/// </summary>
		internal StratificationDataSet CreateDataSet(Guid stratificationGuid)
		{
			initializeAdapters( stratificationGuid );
			StratificationDataSet ds = new StratificationDataSet();

			DBBase db = DBFactory.GetDB(_dbInfo);
			try
			{
				db.Open();

				// Same reset of the guid as in Fill, since the cached commands may still hold an
				// earlier value.
				foreach( DbDataAdapter da in _loadAdapters )
				{
					db.SetConnection(da);
					// insert stmmguids into select commands
					da.SelectCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;

					da.Fill(ds);
				}

				db.Close();
			}
			finally
			{
				if(db != null)
					db.Dispose();
			}

			return ds;
        }

        /// <summary>
        /// Returns a list of all stratifications
        /// </summary>
        internal IList<Stratification> GetStratifications()
        {
            // Stays empty when the Stratification table has no rows.
            List<Stratification> stratifications = new List<Stratification>();
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                StringBuilder selectCommand = new StringBuilder();
                // The LEFT JOIN keeps stratifications that no inventory uses, and GROUP BY folds
                // several inventories into one row. For example, a stratification used by three
                // inventories gives one row with column 1 set, and an unused one gives one row
                // with column 1 NULL. Rows come newest first by CreatedDate.
                selectCommand.AppendLine("SELECT DISTINCT " +
                    "Stratification.StratificationGuid, " +
                    "Inventory.StratificationGuid, Stratification.CreatedDate")
                    .AppendLine("FROM Stratification")
                    .AppendLine("LEFT JOIN Inventory ON Stratification.StratificationGuid = Inventory.StratificationGuid")
                    .AppendLine("GROUP BY Stratification.StratificationGuid, Inventory.StratificationGuid, Stratification.CreatedDate")
                    .AppendLine("ORDER BY Stratification.CreatedDate DESC");
                db.Open();
                DbCommand dbData = db.BuildDbCommand(selectCommand.ToString());
                using (DbDataReader reader = (DbDataReader)dbData.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 1 is Inventory.StratificationGuid; it is non-null only when at
                        // least one inventory refers to this stratification.
                        bool stratusUsed = !reader.IsDBNull(1);
                        // Each row becomes a Stratification that gets this StratificationDb
                        // instance, its guid and the used flag.
                        Stratification stratification = Stratification.LoadStratification(this, reader.GetGuid(0), stratusUsed);
                        stratifications.Add(stratification);
                    }
                    reader.Close();
                }
                db.Close();
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
            return stratifications;
        }

        internal Stratification GetStratification(System.Guid stratificationGUID)
        {
            // Stays null when no stratification has the given guid.
            Stratification stratification = null;
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                StringBuilder selectCommand = new StringBuilder();
                // Same query as GetStratifications, narrowed by the WHERE to one guid. That leaves
                // at most one row, because Inventory.StratificationGuid is either that guid or
                // NULL.
                selectCommand.AppendLine("SELECT DISTINCT " +
                    "Stratification.StratificationGuid, " +
                    "Inventory.StratificationGuid, Stratification.CreatedDate")
                    .AppendLine("FROM Stratification")
                    .AppendLine("LEFT JOIN Inventory ON Stratification.StratificationGuid = Inventory.StratificationGuid")
                    .AppendLine("WHERE Stratification.StratificationGuid = {0}")
                    .AppendLine("GROUP BY Stratification.StratificationGuid, Inventory.StratificationGuid, Stratification.CreatedDate")
                    .AppendLine("ORDER BY Stratification.CreatedDate DESC");
                db.Open();
                // Built with the parameter name so the guid is bound as a value rather than pasted
                // into the text.
                DbCommand dbData = db.BuildDbCommand(selectCommand.ToString(), "@StratificationGuid");
                dbData.Parameters["@StratificationGuid"].Value = stratificationGUID;
                using (DbDataReader reader = (DbDataReader)dbData.ExecuteReader())
                {
                    // Only the first row is read; the grouping leaves no more than one.
                    if (reader.Read())
                    {
                        bool stratusUsed = !reader.IsDBNull(1);
                         stratification = Stratification.LoadStratification(this, reader.GetGuid(0), stratusUsed);
                    }
                    reader.Close();
                }
                db.Close();
            }
            finally
            {
                if (db != null)
                    db.Dispose();
            }
            return stratification;
        }

		#endregion
		#region private methods

		private void initializeAdapters(Guid stratificationGuid)
        {
            // Runs once per instance. The non-null list marks the adapters as built, and all four
            // lists are filled together below.
            if (_topDownAdapters != null) return; 

            // A short-lived connection used only while the commands and adapters are built.
            DBBase db = DBFactory.GetDB(_dbInfo);
            try
            {
                db.Open();

				// Each command is built, bound to the current guid, then wrapped in an adapter;
				// Fill and CreateDataSet re-set this value on each call.
				_selectClassDescriptionForStratificationCommand = db.BuildDbCommand( _selectClassDescriptionForStratification, "@StratificationGuid" );
				_selectClassDescriptionForStratificationCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_classDescriptionForStratificationAdapter = db.BuildDbAdapter( _selectClassDescriptionForStratificationCommand );

				_selectContingencyTableForStratificationCommand = db.BuildDbCommand( _selectContingencyTableForStratification, "@StratificationGuid" );
				_selectContingencyTableForStratificationCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_contingencyTableForStratificationAdapter = db.BuildDbAdapter( _selectContingencyTableForStratificationCommand );

				_selectContingencyTableCellForStratificationCommand = db.BuildDbCommand( _selectCellForStratification, "@StratificationGuid" );
				_selectContingencyTableCellForStratificationCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_contingencyTableCellForStratificationAdapter = db.BuildDbAdapter( _selectContingencyTableCellForStratificationCommand );

				_selectClassDescriptionForDomainsCommand = db.BuildDbCommand( _selectClassDescriptionForDomains, "@StratificationGuid" );
				_selectClassDescriptionForDomainsCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				// The three domain adapters use the three-argument BuildDbAdapter call and are run
				// only through _fillAdapters.
				_classDescriptionForDomainsAdapter = db.BuildDbAdapter( null, _selectClassDescriptionForDomainsCommand, false);

				_selectContingencyTableForDomainsCommand = db.BuildDbCommand( _selectContingencyTableForDomains, "@StratificationGuid" );
				_selectContingencyTableForDomainsCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_contingencyTableForDomainsAdapter = db.BuildDbAdapter(null, _selectContingencyTableForDomainsCommand, false);

				_selectContingencyTableCellForDomainsCommand = db.BuildDbCommand( _selectCellForDomains, "@StratificationGuid" );
				_selectContingencyTableCellForDomainsCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_contingencyTableCellForDomainsAdapter = db.BuildDbAdapter(null, _selectContingencyTableCellForDomainsCommand, false);

				_selectStratificationCommand = db.BuildDbCommand(_selectStratification, "@StratificationGuid");
				_selectStratificationCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_stratificationAdapter = db.BuildDbAdapter(_selectStratificationCommand);
	
				_selectStratificationDomainCommand = db.BuildDbCommand(_selectStratificationDomain, "@StratificationGuid");
				_selectStratificationDomainCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_stratificationDomainAdapter = db.BuildDbAdapter(_selectStratificationDomainCommand);

				_selectStratumCommand = db.BuildDbCommand(_selectStratum, "@StratificationGuid");
				_selectStratumCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_stratumAdapter = db.BuildDbAdapter(_selectStratumCommand);

				_selectStratumStandObjectCommand = db.BuildDbCommand(_selectStratumStandObject, "@StratificationGuid");
				_selectStratumStandObjectCommand.Parameters["@StratificationGuid"].Value = stratificationGuid;
				_stratumStandObjectAdapter = db.BuildDbAdapter(_selectStratumStandObjectCommand);

				db.Close();
			}
			finally
			{
				if(db != null)
					db.Dispose();
			}

			// Parent-first list. Update uses it for connection, transaction, inserts and
			// modifications.
			_topDownAdapters = new List<DbDataAdapter>();
			_topDownAdapters.Add(_classDescriptionForStratificationAdapter);
			_topDownAdapters.Add(_contingencyTableForStratificationAdapter);
			_topDownAdapters.Add(_stratificationAdapter);
			_topDownAdapters.Add(_stratificationDomainAdapter);
			_topDownAdapters.Add(_stratumAdapter);
			_topDownAdapters.Add(_stratumStandObjectAdapter);
			_topDownAdapters.Add(_contingencyTableCellForStratificationAdapter);

			_bottomUpAdapters = new List<DbDataAdapter>();
			// Walks the list backwards, so index 0 of the result is the cells adapter and the last
			// entry is the class descriptions adapter.
			for (int i=_topDownAdapters.Count-1; i >= 0; i--) 
			{
				_bottomUpAdapters.Add(_topDownAdapters[i]);
			}
			
			// Shares the domain, stratum and stand object adapters with _topDownAdapters.
			_fillAdapters = new List<DbDataAdapter>();
			_fillAdapters.Add(_classDescriptionForDomainsAdapter);
			_fillAdapters.Add(_contingencyTableForDomainsAdapter);
			_fillAdapters.Add(_stratificationDomainAdapter);
			_fillAdapters.Add(_stratumAdapter);
			_fillAdapters.Add(_stratumStandObjectAdapter);
			_fillAdapters.Add(_contingencyTableCellForDomainsAdapter);

			// Holds four adapters, all also in _topDownAdapters.
			_loadAdapters = new List<DbDataAdapter>();
			_loadAdapters.Add(_classDescriptionForStratificationAdapter);
			_loadAdapters.Add(_contingencyTableForStratificationAdapter);
			_loadAdapters.Add(_stratificationAdapter);
			_loadAdapters.Add(_contingencyTableCellForStratificationAdapter);
		}
		#endregion
	}
}

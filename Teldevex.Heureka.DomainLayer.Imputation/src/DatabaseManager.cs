/*
 * Reads and writes stand register, stand object and stand object cell records through a database
 * obtained from DBFactory for the given DBInfo, opening a separate connection for each call. Each
 * instance holds one ImputationDataSet. refreshImputationDataset clears it and refills all three
 * tables. The Save and Delete methods refill it, change its StandObjectCell table and push those
 * changes back inside a read-committed transaction. The Get methods instead fill and return new
 * standalone tables and leave the held dataset untouched.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.Imputation
{
    public class DatabaseManager
    {
        //private objects
        private ImputationDataSet _dsImputation;
        /// <summary>
        /// Handed to DBFactory.GetDB on every call, so each method gets its own connection built
        /// from the same settings.
        /// </summary>
        private DBInfo _dbInfo;

        //CONSTRUCTORS
        public DatabaseManager(DBInfo dbInfo)
        {
            _dbInfo = dbInfo;
            // This throws before the dataset is created, so no instance exists without connection
            // settings.
            if (_dbInfo == null || _dbInfo.ConnectionString.Length < 0)
            {
                throw new ArgumentNullException("DBInfo");
            }
            _dsImputation = new ImputationDataSet();
        }

        //public methods
        public ImputationDataSet ImputationDataset
        {
            // Returns the held dataset as it stands, without querying; it stays empty until
            // LoadImputationDataset or one of the Save and Delete methods has filled it.
            get
            {
                return _dsImputation;
            }
        }

        public ImputationDataSet LoadImputationDataset()
        {
            // Reloading replaces the contents of the same dataset instance, so a caller already
            // holding it through ImputationDataset also sees the new rows.
            refreshImputationDataset();
            return _dsImputation;
        }

        public ImputationDataSet.StandRegisterDataTable GetStandRegisters()
        {
            // A fresh table is built on each call, so repeated calls never share rows with each
            // other or with the held dataset.
            ImputationDataSet.StandRegisterDataTable standRegTable = new ImputationDataSet.StandRegisterDataTable();
            string queryString = "SELECT * from StandRegister";
            using (DBBase DB = DBFactory.GetDB(_dbInfo))
            {
                DB.Open();
                DB.BuildDbAdapter(queryString).Fill(standRegTable);
                DB.Close();
            }
            return standRegTable;
        }

        public ImputationDataSet.StandObjectDataTable GetStandRegisterData(int standRegister)
        {
            return loadStandRegisterData(standRegister);
        }

        private ImputationDataSet.StandObjectDataTable loadStandRegisterData(int standRegister)
        {

            ImputationDataSet.StandObjectDataTable standObjTable = new ImputationDataSet.StandObjectDataTable();

            // Rows are matched on StandRegisterId; an id with no objects yields an empty table,
            // not an error.
            string queryString = "SELECT * FROM StandObject " +
                    "WHERE StandRegisterId = " + standRegister.ToString();
            using (DBBase DB = DBFactory.GetDB(_dbInfo))
            {
                DB.Open();
                DB.BuildDbAdapter(queryString).Fill(standObjTable);
                DB.Close();
            }
            return standObjTable;
        }

        public ImputationDataSet.StandObjectCellDataTable GetResultTable(System.Guid StandObjectGuid)
        {
            return loadStandObjectCellData(StandObjectGuid);
            
        }

        private ImputationDataSet.StandObjectCellDataTable loadStandObjectCellData(System.Guid StandObjectGuid) 
        {
            ImputationDataSet.StandObjectCellDataTable standObjCellTable = new ImputationDataSet.StandObjectCellDataTable();

            // Only these two columns are read, so the other columns of the returned rows keep
            // their defaults; callers should rely on StandObjectGuid and ReferenceUnitGuid alone.
            string queryString = "SELECT StandObjectGuid , ReferenceUnitGuid  " +
                    "FROM StandObjectCell " +
                    "WHERE StandObjectGuid = '" + StandObjectGuid + "'";
            using (DBBase DB = DBFactory.GetDB(_dbInfo))
            {
                DB.Open();
                DB.BuildDbAdapter(queryString).Fill(standObjCellTable);
                DB.Close();
            }
            return standObjCellTable;
        }

        /// <summary>
        /// Inserts one new row per row in newRows, copying its key and the two link columns. Returns the
        /// count of rows written, or throws after a rollback.
        /// </summary>
        public int SaveResults(ImputationDataSet.StandObjectCellDataTable newRows)
        {
            int res = -1;
            IDbTransaction trans = null;
            // Refreshing first loads the current cells into the held table, so the new rows are
            // checked against every existing key.
            refreshImputationDataset();

            using (DBBase DB = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    DB.Open();
                    trans = DB.BeginTransaction(IsolationLevel.ReadCommitted);
                    DbDataAdapter StandObjectCellAdapter = DB.BuildDbAdapter(trans, "SELECT * FROM StandObjectCell");
                    // Because the typed table is keyed on CellGuid, this second fill refreshes
                    // existing rows rather than duplicating them, and the filled rows are left
                    // Unchanged so Update skips them.
                    StandObjectCellAdapter.Fill(_dsImputation.StandObjectCell);

                    foreach (ImputationDataSet.StandObjectCellRow r in newRows)
                    {
                        ImputationDataSet.StandObjectCellRow newRow = _dsImputation.StandObjectCell.NewStandObjectCellRow();
                        newRow.CellGuid = r.CellGuid;
                        newRow.ReferenceUnitGuid = r.ReferenceUnitGuid;
                        newRow.StandObjectGuid = r.StandObjectGuid;
                        // A CellGuid already in the table, or repeated within newRows, breaks the
                        // key and throws here, which leads to the rollback below.
                        _dsImputation.StandObjectCell.AddStandObjectCellRow(newRow);
                    }

                    // Update writes only the rows added above, so res equals the number of
                    // incoming rows; for example, three rows in newRows give 3.
                    res = StandObjectCellAdapter.Update(_dsImputation.StandObjectCell);

                    trans.Commit();

                    DB.Close();
                }
                catch (Exception)
                {
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    // Rethrowing passes the original error to the caller, so res is never returned
                    // after a failure.
                    throw;
                }
            }
            return res;
        }

        public int DeleteResults(ImputationDataSet.StandObjectCellDataTable RowsToDelete)
        {
            int res = -1;
            IDbTransaction trans = null;
            refreshImputationDataset();
            using (DBBase DB = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    DB.Open();
                    trans = DB.BeginTransaction(IsolationLevel.ReadCommitted);
                    DbDataAdapter StandObjectCellAdapter = DB.BuildDbAdapter(trans, "SELECT * FROM StandObjectCell");
                    StandObjectCellAdapter.Fill(_dsImputation.StandObjectCell);

                    foreach (ImputationDataSet.StandObjectCellRow r in RowsToDelete)
                    {
                        // Each CellGuid must exist in the loaded table; for a missing one
                        // FindByCellGuid returns null, the Delete call then throws and the whole
                        // batch is rolled back.
                        _dsImputation.StandObjectCell.FindByCellGuid(r.CellGuid).Delete();
                    }

                    // Only the rows marked deleted are sent, so res is normally the number of rows
                    // in RowsToDelete.
                    res = StandObjectCellAdapter.Update(_dsImputation.StandObjectCell);

                    trans.Commit();
                    DB.Close();
                }
                catch (Exception)
                {
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    throw;
                }
            }
            return res;
        }

        public int DeleteAllResults()
        {
            int res = -1;
            IDbTransaction trans = null;
            refreshImputationDataset();
            using (DBBase DB = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    DB.Open();
                    trans = DB.BeginTransaction(IsolationLevel.ReadCommitted);
                    DbDataAdapter StandObjectCellAdapter = DB.BuildDbAdapter(trans, "SELECT * FROM StandObjectCell");
                    StandObjectCellAdapter.Fill(_dsImputation.StandObjectCell);
                    // Select returns the rows as a separate array, so marking each row deleted
                    // inside the loop does not disturb the enumeration. Delete only marks the
                    // rows, which lets Update issue the deletes.
                    foreach (DataRow row in _dsImputation.StandObjectCell.Select())
                        row.Delete();
                    // res is the number of rows removed; for example, five loaded cells give 5,
                    // and an empty table gives 0.
                    res = StandObjectCellAdapter.Update(_dsImputation.StandObjectCell);
                    trans.Commit();
                    DB.Close();
                }
                catch (Exception)
                {
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    throw;
                }
            }
            return res;
        }

        //PRIVATE METHODS
        private void refreshImputationDataset()
        {
            // Clearing before filling keeps rows from an earlier load from lingering after they
            // have been removed from the database.
            _dsImputation.Clear();
            using (DBBase DB = DBFactory.GetDB(_dbInfo))
            {
                DB.Open();
                DB.BuildDbAdapter("SELECT * FROM StandRegister").Fill(_dsImputation.StandRegister);
                DB.BuildDbAdapter("SELECT * FROM StandObject").Fill(_dsImputation.StandObject);
                DB.BuildDbAdapter("SELECT * FROM StandObjectCell").Fill(_dsImputation.StandObjectCell);
                DB.Close();
            }
        }
    }
}

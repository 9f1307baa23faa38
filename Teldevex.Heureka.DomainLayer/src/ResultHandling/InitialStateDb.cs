/*
 * Reads query results from, and writes simulation output to, the database described by a DBInfo.
 * GetDataTable opens a connection from DBFactory, fills a new DataTable through the built adapter
 * and returns it. SaveSimulation works in two passes: first it creates or extends every
 * destination table, then on a second connection it bulk copies the treatment unit, site, result
 * and prediction unit tables in that order, raising a cancellable event after each result table.
 */
#region Using section

using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.SchemaHandling;

using log4net;

#endregion

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Results produced by a simulation
    /// </summary>
    public class InitialStateDb
    {
        Guid _projectGuid;
        DBInfo _targetDb;

        internal InitialStateDb(DBInfo targetDb, Guid projectGuid)
        {
            _projectGuid = projectGuid;
            _targetDb = targetDb;
        }

        internal DBInfo DBInfo
        {
            get { return _targetDb; }
        }

        /// <summary>
        /// Retrieve a datatable by executing a query
        /// </summary>
        internal DataTable GetDataTable(string query)
        {
            DataTable resultTable = null;
            // When the connection string is empty or the type is Unknown, null is returned without
            // touching the database, so callers must handle a null table.
            if (_targetDb.ConnectionString.Length != 0 && _targetDb.Type != DBType.Unknown)
            {
                using (DBBase db = DBFactory.GetDB(_targetDb))
                {
                    db.Open();
                    DbCommand sqlCmd = db.BuildDbCommand(query);
                    DbDataAdapter sqlAdpt = db.BuildDbAdapter(null, sqlCmd, true);
                    resultTable = new DataTable();
                    sqlAdpt.Fill(resultTable);

                    
                    
                    db.Close();
                }
            }

            return resultTable;
        }

        internal void SaveSimulation(InitialState simulation, DataSet results, DataTable siteDataTable, DataTable predictionUnitTable, DataTable treatmentUnitTable)
        {
            using (DBBase db = DBFactory.GetDB(_targetDb))
            {
                // Every table is created or extended before any rows are copied, so each bulk copy
                // finds its destination table.
                createOrExtendTable(treatmentUnitTable, db);
                createOrExtendTable(siteDataTable, db);
                createOrExtendTable(predictionUnitTable, db);
                foreach (DataTable t in results.Tables)
                    createOrExtendTable(t, db);
            }

            using (DBBase connection = DBFactory.GetDB(_targetDb))
            {
                try
                {
                    connection.Open();
                    bulkCopyTableToDb(treatmentUnitTable, connection);
                    bulkCopyTableToDb(siteDataTable, connection);
                    
                    foreach (DataTable t in results.Tables)
                    {
                        connection.Open();
                        bulkCopyTableToDb(t, connection);

                        //Tell listeners a table is saved; they may cancel the rest
                        System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(false);
                        simulation.OnTreatmentProgramSaved(e);
                        // A cancel returns at once, leaving later result tables and the prediction
                        // unit table uncopied; the finally block still closes the connection.
                        if (e.Cancel)
                            return;
                    }

                    bulkCopyTableToDb(predictionUnitTable, connection);
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Every SqlException is swallowed, not only the one for an existing table, so a failure
        /// here surfaces later in the bulk copy.
        /// </summary>
        private void createOrExtendTable(DataTable table, DBBase db)
        {
            try
            {
                db.CreateOrExtendTable(table, false);
            }
            catch (SqlException)
            {
                //table already exists
            }
        }

        /// <summary>
        /// The cast to SqlConnection throws InvalidCastException unless DBFactory returned a
        /// SqlConnection. Rows go to the table named by TableName.
        /// </summary>
        private void bulkCopyTableToDb(DataTable table, DBBase db)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            using (SqlBulkCopy bulkCopy = new SqlBulkCopy((SqlConnection)db.Connection))
            {
                //copy table to db
                foreach (DataColumn col in table.Columns)
                {
                    //bodge to match guid caps in db and c#
                    bulkCopy.ColumnMappings.Add(col.ColumnName, col.ColumnName.Replace("GUID", "Guid"));
                }

                // Rows are sent 10000 per batch, and a single copy may run up to 1800 seconds
                // before timing out.
                bulkCopy.BatchSize = 10000;
                bulkCopy.BulkCopyTimeout = 1800; //30 minutes worst case
                bulkCopy.DestinationTableName = table.TableName;
                bulkCopy.WriteToServer(table);
            }
        }
    }
}

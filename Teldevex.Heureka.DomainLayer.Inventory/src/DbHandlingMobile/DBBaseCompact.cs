/*
 * Opens a SQL Server Compact connection to a database file by path and runs a list of SQL
 * statements against it in one transaction. Connection keeps the opened connection in a shared
 * field, and ExecuteSqlCommand, DisconnectDb and Dispose then use that field. ExecuteSqlCommand
 * calls Connection itself, so callers need not open a connection first. After each statement the
 * CommandExecuted event is raised, and a handler that sets Cancel rolls back the whole batch.
 */
using Teldevex.Heureka.DomainLayer.Inventory;
using Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile
{
    /// <summary>
    /// Create connection to compact database.
    /// Attach an eventhandler to cancel executed SQL commands.
    /// </summary>
    public class DBBaseCompact : IDisposable
    {
        private SqlCeConnection _connection;

        /// <summary>
        /// Event for ExecuteSqlCommand command.
        /// Use this to cancel the sql commands.
        /// </summary>
        public event CancelEventHandler CommandExecuted;
        /// <summary>
        /// Returns false when there are no subscribers, because a fresh CancelEventArgs starts with
        /// Cancel false. All handlers share one args object, so whichever handler sets Cancel last
        /// decides the result.
        /// </summary>
        private bool onCommandExecuted()
        {
            System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs();
            if (CommandExecuted != null)
                CommandExecuted(this, args);

            return args.Cancel;
        }

        /// <summary>
        /// Opens a connection, stores it in _connection and returns it. On the checked error code
        /// the file is upgraded in place and opened again; any other SqlCeException closes the
        /// connection and is rethrown.
        /// </summary>
        public SqlCeConnection Connection(string databaseFile)
        {
            _connection = null;

            try
            {
                _connection = new SqlCeConnection("Data Source=" + databaseFile);
                _connection.Open();
            }
            catch (SqlCeException Ex)
            {
                if (Ex.NativeError == 25138)
                {
                    //The database file is of an older CE version.
                    //Upgrade database file to the current version.
                    SqlCeEngine engine = new SqlCeEngine(_connection.ConnectionString);
                    engine.Upgrade();
                    _connection.Open();
                }
                else
                {
                    _connection.Close();
                    throw Ex;
                }
            }
            return _connection;
        }

        public void DisconnectDb()
        {
            if (_connection != null)
            {
                _connection.Close();
            }
        }

        /// <summary>
        /// ExecuteSqlCommand is only used to save data to database. 
        /// All statements run in one transaction.
        /// </summary>
        /// <param name="sqlStatements"></param>
        /// <param name="databaseFile"></param>
        public void ExecuteSqlCommand(List<String> sqlStatements, string databaseFile)
        {
            Connection(databaseFile);
            SqlCeCommand _command = new SqlCeCommand();
            SqlCeTransaction _sqlTransaction = null;

            _sqlTransaction = _connection.BeginTransaction();
            _command.Connection = _connection;
            _command.Transaction = _sqlTransaction;

            try
            {
                try
                {
                    foreach (String sqlStatement in sqlStatements)
                    {
                        _command.CommandText = sqlStatement;
                        // The event fires after the statement has run, so a cancel undoes that
                        // statement too. With three statements and a cancel after the second, two
                        // run and are rolled back, the third never runs, and no exception reaches
                        // the caller.
                        _command.ExecuteNonQuery();

                        //Catch event so it is possible to cancel sql command.
                        if (onCommandExecuted())
                        {
                            _sqlTransaction.Rollback();
                            return;
                        }
                    }
                    _sqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (_sqlTransaction != null)
                        _sqlTransaction.Rollback();
                    // CommandText holds the last statement assigned, which is the failing one when
                    // ExecuteNonQuery threw.
                    string ErrMessage = "Mobile DB command failed.";
                    if (_command != null)
                        ErrMessage += " command: " + _command.CommandText;
                    throw new HeurekaDBErrorException(ErrMessage, ex);
                }
            }
            finally
            {
                if (_sqlTransaction != null)
                    _sqlTransaction.Dispose();
                _command.Dispose();
                // Runs after commit, cancel and failure alike, so the connection ends closed in
                // each case.
                _connection.Close();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_connection != null)
            {
                _connection.Dispose();
            }
            _connection = null;
            GC.SuppressFinalize(this);
        }

        #endregion


    }
}

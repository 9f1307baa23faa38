using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Delete a stand register from the Heureka database. 
    /// </summary>
    /// <remarks>
    /// The StandRegister is deleted from database, including related data in other tables. The
    /// Progess event is fired one time for each big step. Whenever a long operation is about to start
    /// the subscibers are notified. This presupposes arguments of type CancelEventArgs. If a subscriber
    /// cancels, the transaction is rolled back. The steps are the following
    /// <ul>
    /// <li>Unlinking TreatmentUnits</li>
    /// <li>Removing data from StandObject</li>
    /// <li>Removing the StandRegister</li>
    /// </ul>
    /// </remarks>
    public class StandRegisterDeleter : ILongRunningOperation, IBackgroundOperation
    {
        #region Instance variables
        /// <summary>
        /// Only read for null checks; when null, Delete logs nothing and only the events report
        /// progress.
        /// </summary>
        private OutputWindowPane _outputPane;
        private readonly int _standRegisterId;
        private readonly DBInfo _dbInfo;
        private bool _cancelled;

        #endregion

        #region Construction
        /// <summary>
        /// Create a StandRegisterDeleter
        /// </summary>
        /// <param name="dbInfo">Info to create a database connection</param>
        /// <param name="id">Identity of the <see cref="DB.dsForest.StandRegisterRow"/> to be deleted</param>
        /// <param name="outputPane">The output pane to use for logging. Can be null, in which case no log will be produced</param>
        /// <exception cref="ArgumentNullException">if dbInfo is null</exception>
        public StandRegisterDeleter(DBInfo dbInfo, int id, OutputWindowPane outputPane)
        {
            if (dbInfo == null)
            {
                throw new ArgumentNullException("dbInfo");
            }

            // The id is only stored here; an id with no matching StandRegister makes every
            // statement affect zero rows and still commit.
            _standRegisterId = id;
            _dbInfo = dbInfo;
            _outputPane = outputPane;
        }

        /// <summary>
        /// Delegates to the public constructor, so a null dbInfo still throws; a null row throws
        /// before that when its id is read.
        /// </summary>
        internal StandRegisterDeleter(DBInfo dbInfo, DB.dsForest.StandRegisterRow standRegister, OutputWindowPane outputPane)
            : this(dbInfo, standRegister.StandRegisterId, outputPane)
        {
        }
        #endregion

        #region Behaviour

        internal void Delete()
        {
            try
            {
                // Reset on every run so a cancel from an earlier call cannot roll back this one.
                _cancelled = false;
                if (_outputPane != null)
                {
                    _outputPane.Clear();
                    _outputPane.Activate();
                }

                using (var db = DBFactory.GetDB(_dbInfo, null))
                {
                    IDbTransaction tx = null;
                    try
                    {
                        db.Open();
                        // All three steps share one transaction, so a failure or cancel part way
                        // leaves no TreatmentUnit unlinked and no row deleted.
                        tx = db.BeginTransaction(IsolationLevel.ReadCommitted);

                        OnStatusChanged(Properties.Resources.StandRegisterDeleter_msg_DeletionStartedForStandRegisterNumber + _standRegisterId, 3);

                        // A false result means a ProgressChanged subscriber cancelled; the finally
                        // block then rolls back because _cancelled is set.
                        if (!executeStatements(db, tx))
                        {
                            //cancelled, rollback now!
                            return;
                        }

                        tx.Commit();
                        // Cleared after commit so neither the catch nor the finally block tries to
                        // roll back a committed transaction.
                        tx = null;
                        db.Close();
                        if (_outputPane != null)
                        {
                            _outputPane.OutputString(DateTime.Now + ": " + Properties.Resources.RemoveForestDialog_msg_RemovalCompleted);
                        }
                    }
                    catch (Exception x)
                    {
                        // tx is still null if Open or BeginTransaction threw, so there is nothing
                        // to roll back then.
                        if (tx != null)
                        {
                            tx.Rollback();
                        }

                        // Every failure is wrapped here, so the outer DbException handler only
                        // sees errors raised outside this try, such as from GetDB or disposing db.
                        throw new HeurekaDBErrorException(Properties.Resources.StandRegisterDeleter_errorMsg_FailedToDeleteStandRegister, x);
                    }
                    finally
                    {
                        // Only the cancel path reaches here with a live transaction; after success
                        // or an exception tx is already null or rolled back.
                        if (tx != null && _cancelled)
                        {
                            tx.Rollback();
                            tx = null;
                            db.Close();
                        }
                    }
                }
            }
            catch (DbException dbx)
            {
                throw new HeurekaDBErrorException(Properties.Resources.StandRegisterDeleter_errorMsg_DeleteFailed, dbx) {HelpLink = "Delete_StandRegister_Failed"};
            }
        }

        /// <summary>
        /// Returns false as soon as a subscriber cancels, before the next statement runs. The id is
        /// an int, so putting it into the SQL text cannot change the statement's shape.
        /// </summary>
        private bool executeStatements(DBBase db, IDbTransaction tx)
        {
            // Order matters: TreatmentUnit rows are unlinked before their StandObject rows are
            // removed, and StandObject and column alias rows before the StandRegister row they
            // reference.
            if (!increaseProgress(Properties.Resources.StandRegisterDeleter_msg_ClearReferencesToTreatmentUnit))
            {
                return false;
            }

            // Remove links from TreatmentUnit 
            var sql =
                $"UPDATE TreatmentUnit SET StandObjectGuid = null WHERE StandObjectGuid IN (SELECT StandObjectGuid FROM StandObject WHERE StandObject.StandRegisterId = {_standRegisterId})";
            var cmd = db.BuildCommand(tx, sql);
            // Each statement may run up to TimeOutLimit seconds, one hour, on large registers.
            cmd.CommandTimeout = TimeOutLimit;
            cmd.ExecuteNonQuery();
            
            if (!increaseProgress(string.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, "Stand Object")))
            {
                return false;
            }

            // Remove StandObject
            sql = $"DELETE FROM StandObject WHERE StandRegisterId = {_standRegisterId}";
            var cmd2 = db.BuildCommand(tx, sql);
            cmd2.CommandTimeout = TimeOutLimit;
            cmd2.ExecuteNonQuery();

            // Remove Column aliasing
            sql = $"DELETE FROM StandRegisterColumnAlias WHERE StandRegisterId = {_standRegisterId}";
            var cmd4 = db.BuildCommand(tx, sql);
            cmd4.CommandTimeout = TimeOutLimit;
            cmd4.ExecuteNonQuery();

            if (!increaseProgress(string.Format(Properties.Resources.ForestDeleter_msg_RemovingDataFrom, "Stand Register")))
            {
                return false;
            }

            // Remove StandRegister
            sql = $"DELETE FROM StandRegister WHERE StandRegisterId = {_standRegisterId}";
            var cmd3 = db.BuildCommand(tx, sql);
            cmd3.CommandTimeout = TimeOutLimit;
            cmd3.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Returns false when cancelled; otherwise reports the step once as one status step and
        /// logs it to the output pane.
        /// </summary>
        private bool increaseProgress(string message)
        {
            if (onProgressChanged())
            {
                return false;
            }

            OnStatusChanged(message, 1);
            if (_outputPane != null)
            {
                _outputPane.OutputString(DateTime.Now + ": " + message);
            }

            return true;
        }

        /// <summary>
        /// With no subscriber nothing can cancel, so this returns false and the deletion always
        /// runs to the end.
        /// </summary>
        private bool onProgressChanged()
        {
            if (ProgressChanged != null)
            {
                CancelEventArgs cea = new CancelEventArgs();
                ProgressChanged(this, cea);
                // Stored so the finally block in Delete knows to roll back.
                _cancelled = cea.Cancel;
                return _cancelled;
            }
            return false;
        }

        private void OnStatusChanged(string status, int steps)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new StatusEventArgs(status, steps));
            }
        }

        #endregion
        #region Properties

        #endregion

        #region Events
        
        /// <summary>
        /// Status changed event fire before each step
        /// </summary>
        public event EventHandler<StatusEventArgs> StatusChanged;
        
        /// <summary>
        /// Progress event fired before every step so a progress bar can be updated.
        /// </summary>
        public event CancelEventHandler ProgressChanged;
        #endregion
        #region ILongRunningOperation interface implementation
        /// <summary>
        /// See <see cref="ILongRunningOperation.NumberOfBigSteps"/>
        /// </summary>
        public int NumberOfBigSteps => 3;
        /// <summary>
        /// Empty accessors: handlers are dropped and never raised; progress and cancelling go
        /// through ProgressChanged instead.
        /// </summary>
        public event CancelEventHandler WorkChanged
        {
            add
            {
            }
            remove
            {
            }
        }
        public void DoWork()
        {
            Delete();
        }

        /// <summary>
        /// Seconds, as IDbCommand.CommandTimeout expects.
        /// </summary>
        private const int TimeOutLimit = 3600;

        #endregion
    }
}

/*
 * Deletes one stand register, identified by its id, inside a single read-committed transaction on
 * a new forest context. DoWork runs Delete, which clears and activates the output pane, reports
 * the start, runs executeStatements and commits only if that call returns true. Progress is
 * reported through StatusChanged and ProgressChanged, and a ProgressChanged listener can set
 * Cancel to stop the work, which increaseProgress signals by returning false. Any exception inside
 * the transaction causes a rollback and is wrapped in HeurekaDBErrorException.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Class for handling deletion of stand register(s)
    /// </summary>
    public partial class StandRegisterDeleter : ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// Threshold for max deletion time
        /// </summary>
        private const int TimeOutLimit = 3600;
        /// <summary>
        /// Optional. Every write uses a null-conditional call, so a null pane only silences output.
        /// </summary>
        private readonly OutputWindowPane _outputPane;
        private readonly int _standRegisterId;
        private readonly DBInfo _dbInfo;
        /// <summary>
        /// Holds the last cancel answer from a ProgressChanged listener and is reset at the start
        /// of each Delete.
        /// </summary>
        private bool _cancelled;

        /// <summary>
        /// Constructor initializing all needed parameters and setting internal fields
        /// </summary>
        /// <param name="dbInfo">.</param>
        /// <param name="standRegisterId">. </param>
        /// <param name="outputPane"></param>
        /// <exception cref="ArgumentNullException">if <paramref name="dbInfo"/> is null.</exception>
        public StandRegisterDeleter(DBInfo dbInfo, int standRegisterId, OutputWindowPane? outputPane)
        {
            // The id is taken as given, and only dbInfo must be non-null.
            ArgumentNullException.ThrowIfNull(dbInfo);
            _standRegisterId = standRegisterId;
            _dbInfo = dbInfo;
            _outputPane = outputPane;
        }

        /// <summary>
        /// Constructor initializing all needed parameters and setting internal fields.
        /// This constructor takes a standregister entity instead of a standregister id.
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <param name="standRegister"></param>
        /// <param name="outputPane"></param>
        internal StandRegisterDeleter(DBInfo dbInfo, StandRegisterEntity standRegister, OutputWindowPane? outputPane)
            : this(dbInfo, standRegister.StandRegisterId, outputPane)
        {
        }

        #region Events

        /// <summary>
        /// Status changed event
        /// </summary>
        public event EventHandler<StatusEventArgs> StatusChanged;

        /// <summary>
        /// Progress changed event
        /// </summary>
        public event CancelEventHandler ProgressChanged;

        /// <summary>
        /// not used
        /// </summary>
        public event CancelEventHandler WorkChanged
        {
            // Subscriptions are accepted and discarded, so handlers added here are never called.
            add { }
            remove { }
        }

        #endregion Events

        /// <summary>
        /// Progress bar total steps
        /// </summary>
        public int NumberOfBigSteps => 3;

        /// <summary>
        /// Asks listeners whether to cancel before anything else. On cancel it returns false
        /// without reporting. Otherwise it reports one step to StatusChanged, writes the message
        /// with a timestamp to the pane and returns true.
        /// </summary>
        private bool increaseProgress(string message)
        {
            if (OnProgressChanged())
            {
                return false;
            }

            OnStatusChanged(message, 1);
            _outputPane?.OutputString(DateTime.Now.ToString() + ": " + message);
            return true;
        }

        /// <summary>
        /// Method for performing the delete action
        /// </summary>
        internal void Delete()
        {
            try
            {
                _cancelled = false;
                _outputPane?.Clear();
                _outputPane?.Activate();

                using (ForestDbContext conn = _dbInfo.CreateForestContext())
                using (IDbContextTransaction tx = conn.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // SetCommandTimeout takes seconds, so each later command on this context may
                    // run for up to an hour.
                    conn.Database.SetCommandTimeout(TimeOutLimit);
                    try
                    {
                        // Passes 3 as the step count, the same value as NumberOfBigSteps.
                        OnStatusChanged(Resources.StandRegisterDeleter_msg_DeletionStartedForStandRegisterNumber + _standRegisterId.ToString(), 3);

                        /// Perform actions
                        if (!executeStatements(conn))
                        {
                            // Returning without Commit leaves the transaction uncommitted, so
                            // disposing it at the end of the using block discards the changes.
                            return;
                        }

                        tx.Commit();
                        _outputPane?.OutputString(DateTime.Now.ToString() + ": " + Resources.RemoveForestDialog_msg_RemovalCompleted);
                    }
                    catch (Exception ex)
                    {
                        // Rolls back and wraps every exception, including one thrown by Commit,
                        // keeping the original as the inner exception.
                        tx.Rollback();
                        throw new HeurekaDBErrorException(Resources.StandRegisterDeleter_errorMsg_FailedToDeleteStandRegister, ex);
                    }
                }

            }
            catch (DbException e)
            {
                // Database errors thrown outside the inner try, such as while creating the context
                // or beginning the transaction, are wrapped with a help key.
                throw new HeurekaDBErrorException(Resources.StandRegisterDeleter_errorMsg_DeleteFailed, e) { HelpLink = "Delete_StandRegister_Failed" };
            }
        }

        #region Event handling

        private void OnStatusChanged(string status, int steps)
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(status, steps));
        }

        private bool OnProgressChanged()
        {
            // With no listeners the operation can never be cancelled. Each call creates new args,
            // so a listener must set Cancel on every call where it wants the work to stop.
            if (ProgressChanged != null)
            {
                CancelEventArgs args = new();
                ProgressChanged(this, args);
                _cancelled = args.Cancel;
                return _cancelled;
            }

            return false;
        }

        #endregion Event handling

        #region ILongRunningOperation

        /// <summary>
        /// Now start the work
        /// </summary>
        public void DoWork()
        {
            Delete();
        }

        #endregion
    }
}

/*
 * Deletes rows tied to a chosen set of stand registers inside one database transaction, as a
 * cancellable background operation. The constructor fixes the registers, the connection info and a
 * single RemovePart. DoWork then builds one set of DELETE/UPDATE commands for that part and runs
 * every command once per register, binding the register id to @id each time. StatusChanged is
 * raised once per register and ProgressChanged once per executed command, and a handler can stop
 * the run by setting Cancel on ProgressChanged. All deletions commit together only after the last
 * register; cancellation or any exception rolls everything back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using System.Data;
using System.Data.SqlClient;

namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval
{
    /// <summary>
    /// Implements both operation interfaces; NumberOfBigSteps plus the StatusChanged and
    /// ProgressChanged events let a caller size and drive a progress display.
    /// </summary>
    public class InventoryRemover : ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// The registers to process, in the order they will be handled; the constructor guarantees
        /// a non-null list with at least one entry.
        /// </summary>
        IList<dsForest.StandRegisterRow> _selectedStandRegisters;

        DBInfo _dbInfo;
        RemovePart _removeParts;

        public InventoryRemover(IList<dsForest.StandRegisterRow> selectedStandRegisters, DBInfo dbInfo, RemovePart removeParts)
        {
            if (selectedStandRegisters == null)
                throw new ArgumentNullException("selectedStandRegisters");

            if (selectedStandRegisters.Count == 0)
                throw new ArgumentOutOfRangeException("selectedStandRegisters", "At least one stand register must be given");

            if (dbInfo == null)
                throw new ArgumentNullException("dbInfo");

            // Enum.IsDefined accepts only a value declared in RemovePart, so a bitwise combination
            // with no named member is rejected here and each run removes exactly one part.
            if (!Enum.IsDefined(typeof(RemovePart), removeParts))
                throw new ArgumentOutOfRangeException("removeParts", "At least one part to remove must be selected");

            _selectedStandRegisters = selectedStandRegisters;
            _dbInfo = dbInfo;
            _removeParts = removeParts;
        }

        void remove()
        {
            // Each command's description and a final completion line are written to the
            // "Inventory" output pane, prefixed with the local time.
            OutputWindowPane ow = OutputWindow.Instance.GetPane("Inventory");
            ow.Activate();
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                // tx stays non-null until after Commit; the finally block relies on that to decide
                // whether to roll back.
                IDbTransaction tx = null;
                try
                {
                    db.Open();
                    tx = db.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Maps each command to the text logged before it runs; the commands are built
                    // once and then reused for every register.
                    Dictionary<IDbCommand, string> commands = new Dictionary<IDbCommand, string>();

                    // A RemovePart value that matches no case adds no commands, so the loops
                    // execute nothing and the empty transaction commits.
                    switch (_removeParts)
                    {
                        case RemovePart.SampleDesign:
                            {
                                addRemoveFromSampleDesignCommands(commands, db, tx);                                
                                break;
                            }
                        case RemovePart.StandRegister:
                            {
                                addRemoveFromStandRegisterCommands(commands, db, tx);                                
                                break;
                            }
                        case RemovePart.Inventory:
                            {
                                addRemoveFromInventoryCommands(commands, db, tx);                                
                                break;
                            }
                        case RemovePart.InventoriedData:
                            {

                                addRemoveFromInventoriedDataCommands(commands, db, tx);                                
                                break;
                            }
                    }

                    // CommandTimeout is in seconds, so each statement may run for up to an hour
                    // before it times out.
                    int timeout = 3600;
                    foreach (IDbCommand comm in commands.Keys)
                        comm.CommandTimeout = timeout;

                    // Worked example: three registers with RemovePart.StandRegister give 8
                    // commands, so 24 statements run and ProgressChanged is raised 24 times.
                    foreach (dsForest.StandRegisterRow row in _selectedStandRegisters)
                    {
                        // The second argument is the number of commands, which equals the number
                        // of ProgressChanged raises that follow for this register.
                        if (_statusChanged != null) _statusChanged(this, new StatusEventArgs("Deleting stand register " + row.Description + "...", commands.Count));

                        foreach (IDbCommand comm in commands.Keys)
                        {
                            ow.OutputString(DateTime.Now.ToString() + ": " + commands[comm]);
                            // Rebinding @id on the same command objects moves them to the next
                            // register without rebuilding the SQL.
                            db.SetParam(comm, "@id", row.StandRegisterId);
                            comm.ExecuteNonQuery();

                            if (_progressChanged != null)
                            {
                                CancelEventArgs cea = new CancelEventArgs();
                                _progressChanged(this, cea);
                                // Returning here skips Commit and leaves tx set, so the finally
                                // block also rolls back the deletions made for earlier registers;
                                // a cancelled run keeps nothing.
                                if (cea.Cancel)
                                    return;
                            }
                        }
                    }

                    tx.Commit();
                    // Clearing tx after a successful commit stops the finally block from rolling
                    // back.
                    tx = null;
                    db.Close();
                    ow.OutputString(DateTime.Now.ToString() + ": Completed!");
                }
                finally
                {
                    // Reached on cancellation or on an exception from Open, any command or Commit;
                    // an exception still propagates after the rollback, and the using block
                    // disposes the connection.
                    if (tx != null) { tx.Rollback(); }
                }
            }
        }

        /// <summary>
        /// Shared by the StandRegister, Inventory and InventoriedData parts. Both deletes find
        /// their rows through the register's StandObject rows, so they only match while those
        /// StandObject rows still exist.
        /// </summary>
        private static void addDeleteCorrectionFactorsAndTreatmentUnit(DBBase db, IDbTransaction tx, Dictionary<IDbCommand, string> commands)
        {
            // The {0} placeholder is paired with the "@id" name passed to BuildCommand, and
            // SetParam later fills it with each register id.
            commands.Add(db.BuildCommand(tx, "DELETE FROM InvCorrectionFactor WHERE standobjectguid IN (SELECT standobjectguid FROM standobject WHERE standregisterid = {0}) ", "@id"), "Deleting from InvCorrectionFactor...");
            commands.Add(db.BuildCommand(tx, "DELETE FROM InvTreatmentUnit WHERE standobjectguid IN (SELECT standobjectguid FROM standobject WHERE standregisterid = {0}) ", "@id"), "Deleting from InvTreatmentUnit...");
        }

        /// <summary>
        /// Commands are added so that rows in tables referencing StandObject come before
        /// StandObject, and StandObject comes before StandRegister; eight commands in all.
        /// </summary>
        private void addRemoveFromStandRegisterCommands(Dictionary<IDbCommand, string> commands, DBBase db, IDbTransaction tx)
        {
            // TreatmentUnit rows are kept but detached: their standobjectguid is set to null
            // instead of the rows being deleted, so they no longer point at the StandObject rows
            // removed later.
            commands.Add(db.BuildCommand(tx, "Update treatmentunit set standobjectguid = null where treatmentunitguid in (SELECT TreatmentUnitGuid FROM         StandRegister INNER JOIN StandObject ON StandRegister.StandRegisterId = StandObject.StandRegisterId INNER JOIN TreatmentUnit ON StandObject.StandObjectGuid = TreatmentUnit.StandObjectGuid WHERE standregister.standregisterid = {0}) ", "@id"), "Updating TreatmentUnit...");
            addDeleteCorrectionFactorsAndTreatmentUnit(db, tx, commands);
            commands.Add(db.BuildCommand(tx, "DELETE FROM StandObjectPlot WHERE standobjectguid IN (SELECT standobjectguid FROM standobject WHERE standregisterid = {0}) ", "@id"), "Deleting from StandObjectPlot...");
            addDeleteStandInventoryCommand(commands, db, tx);
            addDeleteStratificationCommand(commands, db, tx);
            commands.Add(db.BuildCommand(tx, "DELETE FROM StandObject WHERE standregisterid = {0} ", "@id"), "Deleting from StandObject...");
            commands.Add(db.BuildCommand(tx, "DELETE FROM StandRegister WHERE standregisterid = {0} ", "@id"), "Deleting from StandRegister...");            
        }

        /// <summary>
        /// Removes correction factors, inventory treatment units, stand inventory and
        /// stratification, but keeps StandObject, StandObjectPlot and the register itself; four
        /// commands.
        /// </summary>
        private void addRemoveFromInventoryCommands(Dictionary<IDbCommand, string> commands, DBBase db, IDbTransaction tx)
        {            
            addDeleteCorrectionFactorsAndTreatmentUnit(db, tx, commands);
            addDeleteStandInventoryCommand(commands, db, tx);
            addDeleteStratificationCommand(commands, db, tx);
        }

        private static void addDeleteStratificationCommand(Dictionary<IDbCommand, string> commands, DBBase db, IDbTransaction tx)
        {
            // Unlike the other deletes, Stratification is matched directly on standregisterid, not
            // through StandObject.
            commands.Add(db.BuildCommand(tx, "DELETE FROM Stratification WHERE standregisterid = {0} ", "@id"), "Deleting from Stratification...");
        }

        private static void addDeleteStandInventoryCommand(Dictionary<IDbCommand, string> commands, DBBase db, IDbTransaction tx)
        {
            commands.Add(db.BuildCommand(tx, "DELETE FROM StandInventory WHERE standobjectguid IN (SELECT standobjectguid FROM standobject WHERE standregisterid = {0}) ", "@id"), "Deleting from StandInventory...");
        }

        /// <summary>
        /// Only the InvCorrectionFactor and InvTreatmentUnit rows are removed; two commands.
        /// </summary>
        private void addRemoveFromInventoriedDataCommands(Dictionary<IDbCommand, string> commands, DBBase db, IDbTransaction tx)
        {
            addDeleteCorrectionFactorsAndTreatmentUnit(db, tx, commands);
        }

        /// <summary>
        /// A single command, the Stratification delete.
        /// </summary>
        private void addRemoveFromSampleDesignCommands(Dictionary<IDbCommand, string> commands, DBBase db, IDbTransaction tx)
        {
            addDeleteStratificationCommand(commands, db, tx);
        }

        public int NumberOfBigSteps
        {
            // One big step per selected register, matching the StatusChanged raises in remove.
            get { return _selectedStandRegisters.Count; }
        }

        /// <summary>
        /// The explicit accessors forward to private backing events, which remove checks for null
        /// before raising.
        /// </summary>
        public event EventHandler<StatusEventArgs> StatusChanged
        {
            add { _statusChanged += value; }
            remove { _statusChanged -= value; }
        }

        public event CancelEventHandler ProgressChanged
        {
            add { _progressChanged += value; }
            remove { _progressChanged -= value; }
        }

        public event CancelEventHandler WorkChanged
        {
            add { _workChanged += value; }
            remove { _workChanged -= value; }
        }

        /// <summary>
        /// Runs synchronously on the caller's thread; database exceptions reach the caller after
        /// the rollback.
        /// </summary>
        public void DoWork()
        {
            remove();
        }

        private event EventHandler<StatusEventArgs> _statusChanged;
        private event CancelEventHandler _progressChanged;
        private event CancelEventHandler _workChanged;
    }
}

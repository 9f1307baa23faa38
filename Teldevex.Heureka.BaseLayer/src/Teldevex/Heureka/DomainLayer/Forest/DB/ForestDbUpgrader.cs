/*
 * Checks a forest database's recorded version against the version keys of
 * ForestDbUpgradeScripts.UpgradeScripts and, if the user agrees, runs every newer script inside
 * one transaction. TryUpgradeForestDb is the entry point. It builds an upgrader and calls init,
 * which opens the database, sets flags for cases it cannot handle, and finds the first script to
 * run. It then shows the dialogs and output-pane messages. The upgrader is handed to a
 * ProgressForm, and its DoWork runs upgradeDb, which records a result for each script and sets the
 * success and abort flags that TryUpgradeForestDb reads once the form closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using System.Data;
using System.Windows.Forms;
using System.Data.Common;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.Forest.DB
{
    /// <summary>
    /// The constructor is private, so instances come only from TryUpgradeForestDb. The flags are
    /// never reset, so each instance serves a single attempt.
    /// </summary>
    public class ForestDbUpgrader : LongRunningOperationBase
    {
        DBBase _forestDb;

        /// <summary>
        /// Index into the UpgradeScripts keys of the next script to run. init sets it, upgradeDb
        /// advances it after each script that succeeds, and NumberOfBigSteps subtracts it from the
        /// script count.
        /// </summary>
        int _scriptIndex = 0;
        /// <summary>
        /// Maps each script key that was attempted to a pair of strings: the status code and the
        /// message. It stays null until upgradeDb runs.
        /// </summary>
        SortedList<string, string[]> _upgradeResults;
        bool _upgradeSucceeded = false;
        bool _upgradeAborted = false;
        /// <summary>
        /// init sets at most one of _neverUpgrade, _unknownDbType and _unknownVersion, and returns
        /// as soon as it does, so the version fields after it stay unset in those cases.
        /// </summary>
        bool _unknownVersion = false;
        bool _unknownDbType = false;
        bool _neverUpgrade = false;

        private Version _currentDbVersion;
        private Version _latestPatchVersion;
            
        private ForestDbUpgrader(DBInfo dbInfo)
        {
            _forestDb = DBFactory.GetDB(dbInfo);
        }

        private void init()
        {
            _forestDb.Open();
            // The checks run in this order, so a database marked never-upgrade is accepted before
            // its type or version is read.
            if (_forestDb.GetNeverUpgradeFlag())
            {
                _neverUpgrade = true;
                return;
            }

            if (_forestDb.GetDatabaseType() != HeurekaDBType.ForestDatabase)
            {
                _unknownDbType = true;
                return;
            }
            _currentDbVersion = _forestDb.GetDatabaseVersion();

            if (_currentDbVersion == null)
            {
                _unknownVersion = true;
                return;
            }
            
            // The last key is taken as the latest version, so the keys must be in ascending
            // version order. An empty script collection would make the index -1 and throw.
            _latestPatchVersion = new Version(ForestDbUpgradeScripts.UpgradeScripts.Keys[ForestDbUpgradeScripts.UpgradeScripts.Count - 1]);
            _scriptIndex = 0;
            while (_scriptIndex < ForestDbUpgradeScripts.UpgradeScripts.Count &&
                _currentDbVersion.CompareTo(new Version(ForestDbUpgradeScripts.UpgradeScripts.Keys[_scriptIndex])) >= 0)
            {
                _scriptIndex++;
            }
        }

        private void end()
        {
            _forestDb.Close();
        }

        private bool dbUpgradeNeeded()
        {
            // The comparison is strictly less than, so a database at or above the latest script
            // version needs no upgrade.
            if(_currentDbVersion.CompareTo(_latestPatchVersion) < 0) 
            {
                return true;
            }
            else
                return false;
        }
    

        /// <summary>
        /// Runs a complete upgrade process of the database. Contains all user interaction.
        /// If database is up to date or upgrade was run sucessfully, returns true. Otherwise, returns false.
        /// If upgrade is cancelled by user or if error occurs, all changes to database is rolled back and
        /// database remains unchanged.
        /// </summary>
        /// <returns>false if a needed upgrade was not completed</returns>
    
        public static bool TryUpgradeForestDb(DBInfo dbInfo)
        {
            // A null dbInfo is treated like an up-to-date database.
            if (dbInfo == null) return true;
            OutputWindowPane oPane = OutputWindow.Instance.GetPane("General");
            ForestDbUpgrader upgrader = new ForestDbUpgrader(dbInfo);

            try
            {
                upgrader.init();
                if (upgrader._neverUpgrade)
                {
                    return true;
                }
                string dbName = upgrader._forestDb.DatabaseName;

                // An unrecognized type and an unknown version both return true after warning the
                // user, so the caller continues as if no upgrade were needed.
                if (upgrader._unknownDbType)
                {
                    oPane.Clear();
                    oPane.Activate();
                    oPane.OutputString("Database '{0}' could not be upgraded because it was not recognized as a valid forest database.",
                        DBFactory.GetDB(dbInfo).DatabaseName);
                    MessageBox.Show(String.Format(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_NotRecognized, dbName),
                        "Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return true;
                }
                if (upgrader._unknownVersion)
                {
                    oPane.Clear();
                    oPane.Activate();
                    oPane.OutputString("Database '{0}' could not be upgraded because the current database version could not be determined.",
                        dbName);

                    MessageBox.Show(String.Format(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_IndeterminateVersion, dbName),
                        "Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return true;
                }
                Version oldVersion = upgrader._currentDbVersion;
                Version newVersion = upgrader._latestPatchVersion;

                if (!upgrader.dbUpgradeNeeded())
                {
                    return true;
                }

                DialogResult result = new HeurekaMessageBox(
                    String.Format(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_DatabaseUpdateMessage, dbName, oldVersion, newVersion),
                    global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_DialogTitle, 
                    global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_UpgradeButton,
                    global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_NotUpgradeButton,
                    MessageBoxIcon.Warning, false).ShowDialog();
               
                // Cancel from the first dialog opens a confirmation instead of skipping the
                // upgrade at once.
                if (result == DialogResult.Cancel) 
                {
                    oPane.Clear();
                    oPane.Activate();
                    oPane.OutputString(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_ForestDbRequiredMessage,
                        dbName);

                    result = new HeurekaMessageBox(
                        String.Format(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_ConfirmNoUpgradeMessage, dbName),
                        global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_ConformNoUpgradeDlgTitle,
                        global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_Yes_do_not_upgrade,
                        global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_No_run_the_upgrade,
                        MessageBoxIcon.Question, false).ShowDialog();

                    // The confirmation's result is inverted so that OK from it means skip the
                    // upgrade and Cancel means run it, matching the meaning of result in the check
                    // below. Any other result leaves neither branch taken, and the method returns
                    // false.
                    if (result == DialogResult.OK)
                    {
                        result = DialogResult.Cancel;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        result = DialogResult.OK;
                    }
                }

                if (result == DialogResult.OK) 
                {
                    oPane.Clear();
                    oPane.Activate();
                    if (oldVersion.CompareTo(new Version("0.8.0.1")) < 0)
                    {
                        oPane.OutputString("Database '{0}' is too old to be automatically upgraded.", dbName);

                        MessageBox.Show(String.Format(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_DatabaseTooOld, dbName),
                            "Forest Db Upgrade Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    
                    // ShowDialog blocks until the form closes, so the flags read next reflect the
                    // finished run.
                    ProgressForm pf = new ProgressForm(upgrader);

                    pf.ShowDialog();
                    if (upgrader._upgradeSucceeded)
                    {
                        string message = String.Format(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_UpgradeSuccess, dbName,newVersion);
                        oPane.OutputString(message);
                        MessageBox.Show(message,
                            "Forest Db Upgrade Succeeded", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        return true;
                    }
                    if (upgrader._upgradeAborted)
                    {
                        string message = "The upgrade was aborted by user.";
                        oPane.OutputString(message);
                        MessageBox.Show(message,
                            "Forest Db Upgrade Aborted", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        // Neither succeeded nor aborted means a script returned ERR or threw. The
                        // last entry of _upgradeResults is reported as the failing script, and
                        // element 1 is its message.
                        int index = upgrader._upgradeResults.Count-1;
                        string stem = upgrader._upgradeResults.Keys[index];
                        string scriptResult = upgrader._upgradeResults.Values[index][1];

                        oPane.OutputString("An error occured while upgrading database '{0}'. No changes were made and database remains at version {1}.",
                            dbName, oldVersion);

                        MessageBox.Show(String.Format(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_UnknownError,
                            dbName, stem, Environment.NewLine, scriptResult),
                                        "Forest Db Upgrade Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from init, is shown here, and the method then falls
                // through to return false.
                MessageBox.Show(String.Format("An error occured during database upgrade. " + Environment.NewLine + "{1}", DBFactory.GetDB(dbInfo).DatabaseName, ex.Message),
                        "Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns of true, so
                // the connection opened by init is closed.
                upgrader.end();
            }
            // not upgraded
            return false;
        }

        private void upgradeDb()
        {
            // All scripts share one ReadCommitted transaction on the database's connection. A
            // failure therefore also undoes the scripts that had already succeeded.
            _upgradeResults = new SortedList<string, string[]>();
            DbConnection direct_conn = _forestDb.Connection;
            DbTransaction tran = direct_conn.BeginTransaction(IsolationLevel.ReadCommitted);
            bool rollback = false;
            while (_scriptIndex < ForestDbUpgradeScripts.UpgradeScripts.Count)
            {
                string stem = ForestDbUpgradeScripts.UpgradeScripts.Keys[_scriptIndex];
                string script = ForestDbUpgradeScripts.UpgradeScripts[stem];
                // Reports one step per script, which matches the count given by NumberOfBigSteps.
                OnStatusChanged(String.Format(global::Teldevex.Heureka.BaseLayer.Resource1.ForestDbUpgrader_upgradingDatabase, stem), 1);
                string result;
                string msg = "";
                try
                {
                    IDbCommand command = _forestDb.BuildCommand(tran, script);
                    command.CommandTimeout = 300; // allow up to 5 min per upgrade script
                    // Each script must return a row whose first two columns are strings: a status
                    // and a message. If it returns no row, Read is false and GetString throws, and
                    // the catch block records that as EXC.
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        reader.Read();
                        result = reader.GetString(0);
                        msg = reader.GetString(1);
                        reader.Close();
                    }
                    if (result == "ERR")
                    {
                        rollback = true;
                    }
                    // Cancellation is checked only after a script has finished, so the script that
                    // just ran is rolled back along with the others.
                    if (OnProgressChanged()) // check for cancellation command from user
                    {
                        _upgradeAborted = true;
                        rollback = true;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are recorded under the status EXC, with the exception type name
                    // before the message.
                    result = "EXC";
                    msg = ex.GetType().Name + ": " + ex.Message;
                    rollback = true;
                }
                _upgradeResults.Add(stem, new String[] { result, msg });
                if (rollback)
                {
                    tran.Rollback();
                    // A null tran marks failure for the check after the loop. _scriptIndex is left
                    // pointing at the script that failed.
                    tran = null; // flag to signify success/failure of operation
                    break; // break out of loop
                }
                else
                {
                    _scriptIndex++;
                }
            }
            // The commit happens only when every remaining script ran without a rollback.
            // _upgradeSucceeded is set only after Commit returns.
            if (tran != null) // success is flagged
            {
                tran.Commit();
                _upgradeSucceeded = true;
            }
        }

        public override void DoWork() 
        {
            upgradeDb();
        }

        public override int NumberOfBigSteps
        {
            get 
            {
                // Counts the scripts not yet run: the full count before init has set the index,
                // shrinking by one as each script completes.
                return (ForestDbUpgradeScripts.UpgradeScripts.Count - _scriptIndex); 
            }
        }
    }
}

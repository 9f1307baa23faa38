/*
 * Decides whether a forest database needs its versioned SQL upgrade scripts and drives the
 * interactive upgrade. The scripts are read once per process from a JSON file that maps versions
 * to SQL, into static caches that every instance shares. TryUpgradeForestDb builds an instance and
 * calls init to classify the database and find the first pending script. It then asks the user and
 * shows a ProgressForm over the instance, whose outcome fields the caller reads after the dialog
 * closes. Connection strings whose upgrade was declined are remembered for the rest of the
 * process, so the user is not asked again.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.BaseLayer.Database;
using Resource1 = Teldevex.Heureka.BaseLayer.Resource1;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public partial class ForestDbUpgrader : LongRunningOperationBase
    {
        #region members
        private readonly DBInfo _dbInfo;
        /// <summary>
        /// Index into _orderedKeyList of the first script whose version is above the database
        /// version. It is set by init and marks where the remaining steps begin.
        /// </summary>
        private int _scriptIndex;
        /// <summary>
        /// Holds one (from version, to version, message) entry per attempted step. After a failure,
        /// the last entry is the one reported to the user.
        /// </summary>
        private List<Tuple<string, string, string>> _upgradeResults;
        private bool _upgradeSucceeded;
        private bool _upgradeAborted;
        private bool _unknownVersion;
        private bool _unknownDbType;
        private bool _neverUpgrade;
        /// <summary>
        /// Both version fields are set only when init passes all of its checks and stay null when
        /// it returns early, so dbUpgradeNeeded must not run in that case.
        /// </summary>
        private Version _currentDbVersion;
        private Version _latestPatchVersion;
        /// <summary>
        /// Resolved against the application base directory, not the working directory.
        /// </summary>
        private const string DbUpgradeScriptFile = "ForestDB\\ForestDbUpgrades.json";
        /// <summary>
        /// Filled once per process by parseUpgradeScripts. The ordered list pairs each Version with
        /// its original key text, sorted ascending.
        /// </summary>
        private static IDictionary<Version, string> _upgradeScripts;
        private static IList<Tuple<Version, string>> _orderedKeyList;
        /// <summary>
        /// Keyed by the exact connection string text, so the same database reached through a
        /// differently written string is asked again.
        /// </summary>
        private static HashSet<string> _upgradeDeclined; // Keep track of which database's upgrades that have been declined
        private static readonly object _lock;
        private string _upgradeFilePath;

        /// <summary>
        /// Wraps one script body ({2}) in a guard. The guard reads the current version from
        /// dbo.DbInfo when that table has both Property and Value columns, otherwise from
        /// dbo.Version. When neither yields a version it returns an ERR status row instead of
        /// running the body. {0} and {1} set the from and to versions for the body to use.
        /// </summary>
        private const string ScriptTemplate =
            "-- Version to upgrade FROM\r\n" +
            "DECLARE @oldVersion VARCHAR(10);\r\n" +
            "SET @oldVersion = '{0}';\r\n" +
            "\r\n" +
            "-- Version to upgrade TO\r\n" +
            "DECLARE @newVersion VARCHAR(10);\r\n" +
            "SET @newVersion = '{1}';\r\n" +
            "\r\n" +
            "-- Current version of DB\r\n" +
            "DECLARE @currentVersion VARCHAR(10);\r\n" +
            "\r\n" +
            "-- Try to read version information from dbo.[DbInfo]\r\n" +
            "IF((SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DbInfo' AND (COLUMN_NAME = 'Property' OR COLUMN_NAME = 'Value')) = 2)\r\n" +
            "SET @currentVersion = \r\n" +
            " (SELECT [Value]\r\n" +
            "  FROM [dbo].[DbInfo] WHERE [Property] = 'ApplicationVersion');\r\n" +
            "-- If not successful, try dbo.[Version]\r\n" +
            "ELSE IF EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Version' AND COLUMN_NAME = 'ApplicationVersion')\r\n" +
            "SET @currentVersion = \r\n" +
            " (SELECT [ApplicationVersion] \r\n" +
            "  FROM [dbo].[Version]);\r\n" +
            "\r\n" +
            "-- Check version before running script\r\n" +
            "IF(@currentVersion IS NULL)\r\n" +
            "BEGIN\r\n" +
            "    SELECT 'ERR' AS [Status], 'Could not determine current version of database' AS [Message]\r\n" +
            "END\r\n" +
            "ELSE \r\n" +
            "-- Version ok, run script\r\n" +
            "BEGIN\t\t\r\n" +
            "    {2}\r\n" +
            "END";
        #endregion members

        #region constructor and install
        private ForestDbUpgrader(DBInfo dbInfo, string path = null)
        {
            _dbInfo = dbInfo;
            _upgradeFilePath = path ?? DbUpgradeScriptFile;
            // The lock lets the first constructor parse the file while concurrent constructors
            // wait. Because the cache is static, a path passed after that first parse has no
            // effect.
            lock (_lock)
            {
                // _upgradeScripts a are set only once
                if (_upgradeScripts == null)
                {
                    parseUpgradeScripts();
                }
            }
        }

        /// <summary>
        /// Runs before any instance or static call, so _lock and the declined set are ready for
        /// both the constructor and TryUpgradeForestDb.
        /// </summary>
        static ForestDbUpgrader()
        {
            _upgradeScripts = null;
            _orderedKeyList = null;
            _lock = new object(); 
            _upgradeDeclined = new HashSet<string>();
        }

        /// <summary>
        /// A missing file leaves both caches empty, which init turns into _neverUpgrade. Every JSON
        /// key must parse as a Version, or the constructor throws.
        /// </summary>
        private void parseUpgradeScripts()
        {
            _upgradeScripts = new Dictionary<Version, string>();
            _orderedKeyList = new List<Tuple<Version, string>>();


            string fname = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _upgradeFilePath);

            if (!File.Exists(fname))
                return;

            using (StreamReader file = new StreamReader(fname))
            {

                Dictionary<string, string> fromFile = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.ReadToEnd());
                // Sorting by Version rather than by string keeps 1.10 after 1.9.
                List<Tuple<Version, string, string>> sorted = fromFile.Select(ts => new Tuple<Version, string, string>(new Version(ts.Key), ts.Key, ts.Value)).OrderBy(ts => ts.Item1).ToList();
                _upgradeScripts = fromFile.ToDictionary(kv => new Version(kv.Key), kv => kv.Value);
                _orderedKeyList = sorted.Select(v => new Tuple<Version, string>(v.Item1, v.Item2)).ToList();
            }
        }
        #endregion constructor and install

        /// <summary>
        /// Each check sets one flag and returns, so at most one of _neverUpgrade, _unknownDbType
        /// and _unknownVersion ends up set. The version fields and _scriptIndex are computed only
        /// when every check passes.
        /// </summary>
        private void init()
        {
            if (_orderedKeyList.Count == 0)
            {
                _neverUpgrade = true; // if no upgrade has been defined for this version of Heureka
                return;
            }

            if (_dbInfo.CreateForestContext().GetNeverUpgradeFlag())
            {
                _neverUpgrade = true; // if this database has been flagged as never-upgradable
                return;
            }

            if (!ConnectionValidator.Create(_dbInfo.Provider, _dbInfo.ConnectionString).IsForestDb().GetAwaiter().GetResult())
            {
                _unknownDbType = true;
                return;
            }

            _currentDbVersion = _dbInfo.CreateForestContext().GetDatabaseVersion();

            if (_currentDbVersion == null)
            {
                _unknownVersion = true;
                return;
            }

            _latestPatchVersion = _orderedKeyList[_orderedKeyList.Count - 1].Item1;

            _scriptIndex = 0;
            // Skips every script at or below the database version. Example: with scripts 1.0, 1.1
            // and 1.2 and a database at 1.1, the index stops at 2, so only the 1.2 script remains.
            while (_scriptIndex < _orderedKeyList.Count && _currentDbVersion.CompareTo(_orderedKeyList[_scriptIndex].Item1) >= 0)
            {
                _scriptIndex++;
            }
        }

        /// <summary>
        /// Evaluates whether it is necessary to upgrade the database based on the 
        /// latest update script and the database version
        /// </summary>
        /// <returns>true if the version of the database is older than the latest script found is</returns>
        private bool dbUpgradeNeeded()
        {
            if (_currentDbVersion.CompareTo(_latestPatchVersion) < 0)
            {
                return true;
            }
            return false;
        }

        #region static access methods
        /// <summary>
        /// Attempt to upgrade the specified database if it is a forest database
        /// Executes scripts for all provided versions between the version of the database and the newest version
        /// </summary>
        /// <param name="dbInfo">Information about the database to upgrade</param>
        /// <returns>False if the a valid (supported) forest database was detected and was declined to be upgraded on this run of the program</returns>
        public static bool TryUpgradeForestDb(DBInfo dbInfo, string upgradeFilePath = null, IWin32Window owner = null)
        {
            // True tells the caller it may proceed; a null DBInfo or any provider other than SQL
            // Server is never upgraded here.
            if (dbInfo == null || dbInfo.Provider != DbProvider.MsSql)
            {
                return true;
            }

            // Check if this database has been denied upgrading before, and denial is still valid
            if (_upgradeDeclined.Contains(dbInfo.ConnectionString))
            {
                return false;
            }

            OutputWindowPane opw = OutputWindow.Instance.GetPane("General");

            var upgrader = new ForestDbUpgrader(dbInfo, upgradeFilePath);
            // The name is read before the try block so every message below, including the catch,
            // can use it.
            string databaseName = ConnectionValidator.Create(upgrader._dbInfo.Provider, upgrader._dbInfo.ConnectionString).DatabaseName;

            try
            {
                // Get information about database
                upgrader.init();

                // If database is flagged as never upgradable
                if (upgrader._neverUpgrade)
                {
                    return true;
                }

                // Inform that the version of the chosen db is not valid
                if (upgrader._unknownDbType)
                {
                    opw.Clear();
                    opw.Activate();
                    opw.OutputString("Database '{0}' could not be upgraded because it was not recognized as a valid forest database.", databaseName);
                    MessageBox.Show(String.Format(Resource1.ForestDbUpgrader_NotRecognized, databaseName), "Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                   
                    return true;
                }

                // Inform that the version of the chosen db is not known
                if (upgrader._unknownVersion)
                {
                    opw.Clear();
                    opw.Activate();
                    opw.OutputString("Database '{0}' could not be upgraded because the current database version could not be determined.", databaseName);
                    MessageBox.Show(string.Format(Resource1.ForestDbUpgrader_IndeterminateVersion, databaseName), "Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                   
                    return true;
                }

                Version currentDbVersion = upgrader._currentDbVersion;
                Version lastPatchVersion = upgrader._latestPatchVersion;
                    
                // A database already at or above the newest script version passes without a
                // prompt.
                if (!upgrader.dbUpgradeNeeded())
                {
                    return true;
                }

                // Prompt whether user wants to upgrade to the last version
                DialogResult dr = new HeurekaMessageBox(string.Format(Resource1.ForestDbUpgrader_DatabaseUpdateMessage, databaseName, currentDbVersion, lastPatchVersion), Resource1.ForestDbUpgrader_DialogTitle,Resource1.ForestDbUpgrader_UpgradeButton, Resource1.ForestDbUpgrader_NotUpgradeButton, MessageBoxIcon.Warning).ShowDialog(owner);

                // If user chooses not to upgrade
                if (dr == DialogResult.Cancel)
                {
                    opw.Clear();
                    opw.Activate();
                    opw.OutputString(Resource1.ForestDbUpgrader_ForestDbRequiredMessage, databaseName);

                    // Add to list of databases with denied upgrades within this session
                    _upgradeDeclined.Add(dbInfo.ConnectionString);
                }

                // If user chooses to upgrade
                if (dr == DialogResult.OK)
                {
                    opw.Clear();
                    opw.Activate();

                    // Versions below this fixed minimum get an error message and are not
                    // upgraded.
                    if (currentDbVersion.CompareTo(new Version("0.8.0.1")) < 0)
                    {
                        opw.OutputString("Database '{0}' is too old to be automatically upgraded.", databaseName);
                        MessageBox.Show(String.Format(Resource1.ForestDbUpgrader_DatabaseTooOld, databaseName), "Forest Db Upgrade Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // ShowDialog blocks until the form closes. _upgradeSucceeded, _upgradeAborted
                    // and _upgradeResults are read only after that.
                    ProgressForm progressForm = new ProgressForm(upgrader);
                    progressForm.ShowDialog();
                    
                    if (upgrader._upgradeSucceeded)
                    {
                        string message = String.Format(Resource1.ForestDbUpgrader_UpgradeSuccess, databaseName, lastPatchVersion);
                        opw.OutputString(message);
                        MessageBox.Show(message, "Forest Db Upgrade Succeeded", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        
                        return true;
                    }
                    else if (upgrader._upgradeAborted)
                    {
                        string message = "The upgrade was aborted by user.";
                        opw.OutputString(message);
                        MessageBox.Show(message, "Forest Db Upgrade Aborted", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        // Reads the last recorded step, so this branch expects at least one result
                        // to have been recorded.
                        int lastResultIndex = upgrader._upgradeResults.Count - 1;
                        string fromVersion = upgrader._upgradeResults[lastResultIndex].Item1;
                        string toVersion = upgrader._upgradeResults[lastResultIndex].Item2;
                        string message = upgrader._upgradeResults[lastResultIndex].Item3;

                        opw.OutputString("An error occured while upgrading database '{0}'. No changes were made and database remains at version {1}.", databaseName, currentDbVersion);
                        MessageBox.Show(String.Format(Resource1.ForestDbUpgrader_UnknownError, databaseName, fromVersion, Environment.NewLine, message), "Forest Db Upgrade Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("An error occured during upgrade of database '{0}'. {1}{2}", databaseName, Environment.NewLine, ex.Message), "Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Declined, cancelled, aborted and failed upgrades, any dialog result other than OK,
            // and caught exceptions all end here with false, so the caller does not treat the
            // database as current.
            return false;
        }
        #endregion static access methods

        #region migration checking and script generation

        /// <summary>
        /// Inserts a 0 after the last dot, so 1.2.3 becomes 1.2.03. With no dot, LastIndexOf gives
        /// -1 and the 0 is prepended, so 5 becomes 05.
        /// </summary>
        private string addLeadingZeroToVersion(string prevVersion)
        {
            int lastDot = prevVersion.LastIndexOf(".");
            string toAdd = "0";
            string newVersion = prevVersion.Substring(0, lastDot + 1) + toAdd + prevVersion.Substring(lastDot + 1);
            return newVersion;
        }

        private const string UpgradeFinalizeScript = "UPDATE DbInfo SET [Value] = '{0}' WHERE [Property] = 'ApplicationVersion';\r\n" +
            "SELECT 'OK' AS [Status], 'Success! Database upgrade to version {0}' AS [Message];";

        /// <summary>
        /// Runs each pending script from _scriptIndex in one ReadCommitted transaction, batch by
        /// batch (split on GO), each batch in ScriptTemplate; a batch that answers ERR is tried once
        /// more with the padded from-version. After a script's batches the version row is updated.
        /// An ERR, an exception or an abort rolls back every script applied so far; the results
        /// hold (version, status, message) for each attempted script.
        /// </summary>
        private void upgradeDb()
        {
            if (_orderedKeyList.Count == 0)
                return;

            _upgradeResults = new List<Tuple<string, string, string>>();
            using var context = _dbInfo.CreateForestContext();
            DbConnection connection = context.Database.GetDbConnection();
            connection.Open();
            DbTransaction dbTran = connection.BeginTransaction(IsolationLevel.ReadCommitted);
            bool upgradeFailed = false;
            while (_scriptIndex < _orderedKeyList.Count)
            {
                var previous = _scriptIndex > 0 ? _orderedKeyList[_scriptIndex - 1] : new Tuple<Version, string>(new Version(), string.Empty);
                var topatch = _orderedKeyList[_scriptIndex];
                OnStatusChanged(string.Format(Resource1.ForestDbUpgrader_upgradingDatabase, topatch.Item1), 1);

                string status = "";
                string statusMsg = "";
                try
                {
                    foreach (string script in _upgradeScripts[topatch.Item1].SplitRegex(@"\sGO(?:\s+|$)").Where(sc => !string.IsNullOrWhiteSpace(sc)))
                    {
                        string previousVersionString = previous.Item1.ToString();
                        for (int i = 0; i < 2; i++)
                        {
                            if (i == 1)
                                previousVersionString = addLeadingZeroToVersion(previousVersionString);
                            object o = createCommand(dbTran, String.Format(ScriptTemplate, previousVersionString, topatch.Item2, script)).ExecuteScalar();
                            upgradeFailed = o != null && o.ToString().StartsWith("ERR");
                            status = upgradeFailed ? o.ToString() : "";
                            if (!upgradeFailed)
                                break;
                        }
                        if (OnProgressChanged())
                        {
                            _upgradeAborted = true;
                            upgradeFailed = true;
                        }
                        if (upgradeFailed)
                            break;
                    }
                    if (!upgradeFailed)
                    {
                        using DbDataReader reader = createCommand(dbTran, String.Format(UpgradeFinalizeScript, topatch.Item2)).ExecuteReader();
                        reader.Read();
                        status = reader.GetString(0);
                        statusMsg = reader.GetString(1);
                    }
                }
                catch (Exception e)
                {
                    status = "EXC";
                    statusMsg = e.GetType().Name + ": " + e.Message;
                    upgradeFailed = true;
                }

                _upgradeResults.Add(new Tuple<string, string, string>(topatch.Item1.ToString(), status, statusMsg));
                if (upgradeFailed)
                {
                    dbTran.Rollback();
                    return;
                }
                _scriptIndex += 1;
            }
            dbTran.Commit();
            _upgradeSucceeded = true;
        }

        private static DbCommand createCommand(DbTransaction transaction, string sql)
        {
            DbCommand command = transaction.Connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = sql;
            command.CommandTimeout = 300;
            return command;
        }
        #endregion migration checking and script generation

        #region ILongRunningOperation implementation

        public override void DoWork()
        {
            upgradeDb();
        }

        /// <summary>
        /// Counts the scripts from _scriptIndex to the end, so it is meaningful only after init.
        /// With four scripts and index 2 it is 2.
        /// </summary>
        public override int NumberOfBigSteps
        {
            get { return (_orderedKeyList.Count - _scriptIndex); }
        }

        #endregion ILongRunningOperation implementation
    }
}

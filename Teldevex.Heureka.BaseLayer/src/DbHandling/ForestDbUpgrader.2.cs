/*
 * Brings a forest database up to the newest version found in a JSON file that maps version strings
 * to SQL scripts, asking the user first and showing a progress dialog. TryUpgradeForestDb builds
 * an instance; its constructor loads the scripts into static collections, once per process and
 * under a lock. init then opens the database, checks the never-upgrade flag, the database type and
 * its version, and finds the first script newer than that version. If the user accepts, a
 * ProgressForm is shown for the instance, and DoWork applies all remaining scripts in one
 * transaction that commits only if every script succeeds. The boolean result tells the caller
 * whether loading may continue.
 */
using System.Collections; 
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaMessages;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
	public class ForestDbUpgrader : LongRunningOperationBase
	{
		#region Private variables
		private DBBase _forestDb;

		/// <summary>
		/// Position in _orderedKeyList of the next script to apply; init sets it and upgradeDb
		/// advances it after each applied script.
		/// </summary>
		private int _scriptIndex;
		/// <summary>
		/// One entry per attempted script, recorded by upgradeDb after the script finishes or
		/// fails.
		/// </summary>
		private List<Tuple<string, string, string>> _upgradeResults;

		private bool _upgradeSucceeded = false;
		private bool _upgradeAborted = false;
		private bool _unknownVersion = false;
		private bool _unknownDbType = false;
		private bool _neverUpgrade = false;

		private Version _currentDbVersion;
		private Version _latestPatchVersion;

		const string DbUpgradeScriptFile = "ForestDB\\ForestDbUpgrades.json";// Path is relative to startup path, subdirectory is optional
		/// <summary>
		/// Shared by every instance; the first constructor call replaces null with the parsed
		/// contents, or with empty collections when the file is missing.
		/// </summary>
		static IDictionary<Version, string> _upgradeScripts = null;
		static IList<Tuple<Version, string>> _orderedKeyList = null;
		/// <summary>
		/// Connection strings whose upgrade the user declined; TryUpgradeForestDb returns false for
		/// them without asking again for the rest of the process.
		/// </summary>
		static HashSet<string> _upgradeDeclined = new HashSet<string>();
		static object _lock = new object();
		string _upgradeFilePath; 

		#endregion

		#region SQL scripts
		/// <summary>
		/// {0} is the version upgraded from, {1} the version upgraded to, and {2} one batch of the
		/// upgrade script. The batch runs only if the current version can be read from DbInfo or
		/// from the Version table; otherwise the batch returns a row with status ERR.
		/// </summary>
		const string ScriptTemplate = @"
-- Version to upgrade FROM
DECLARE @oldVersion VARCHAR(10);
SET @oldVersion = '{0}';

-- Version to upgrade TO
DECLARE @newVersion VARCHAR(10);
SET @newVersion = '{1}';

-- Current version of DB
DECLARE @currentVersion VARCHAR(10);

-- Try to read version information from dbo.[DbInfo]
IF((SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DbInfo' AND (COLUMN_NAME = 'Property' OR COLUMN_NAME = 'Value')) = 2)
SET @currentVersion = 
 (SELECT [Value]
  FROM [dbo].[DbInfo] WHERE [Property] = 'ApplicationVersion');
-- If not successful, try dbo.[Version]
ELSE IF EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Version' AND COLUMN_NAME = 'ApplicationVersion')
SET @currentVersion = 
 (SELECT [ApplicationVersion] 
  FROM [dbo].[Version]);

-- Check version before running script
IF(@currentVersion IS NULL)
BEGIN
	SELECT 'ERR' AS [Status], 'Could not determine current version of database' AS [Message]
END
ELSE 
-- Version ok, run script
BEGIN		
	{2}
END
";

		/// <summary>
		/// {0} is the target version as written in the JSON key; the single row returned gives the
		/// status and message that upgradeDb reads after a script succeeds.
		/// </summary>
		const string UpgradeFinalizeScript = @"UPDATE DbInfo SET [Value] = '{0}' WHERE [Property] = 'ApplicationVersion';
SELECT 'OK' AS [Status], 'Success! Database upgrade to version {0}' AS [Message];";
		#endregion

		#region Code for finding and running upgrades
		private ForestDbUpgrader(DBInfo dbInfo, string path = null)
		{
			_forestDb = DBFactory.GetDB(dbInfo);
			_upgradeFilePath = path ?? DbUpgradeScriptFile; 
			_upgradeDeclined = _upgradeDeclined ?? new HashSet<string>();
			lock (_lock)
			{
				// Only the first instance in the process parses a file, so a path given to a later
				// instance is never read.
				if (_upgradeScripts == null)
				{
					this.parseUpgradeScripts();
				}
			}
		}

		private void parseUpgradeScripts()
		{
			_upgradeScripts = new Dictionary<Version, string>();
			_orderedKeyList = new List<Tuple<Version, string>>();
			// Read patch file and order by version number,
			string scriptFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _upgradeFilePath);
			if(File.Exists(scriptFilePath)) { 
				using (var r = new StreamReader(scriptFilePath))
				{
					// Text file are encoded in utf=8
					var json = r.ReadToEnd();
					var upgradeScriptsUnsorted = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
					// key is a version number like 1.2.07, value is the script, don't change any formatting in the value
					var temp = (from ts in upgradeScriptsUnsorted
							   select new Tuple<Version, string, string>(new Version(ts.Key), ts.Key, ts.Value)).OrderBy(ts => ts.Item1).ToList();
					_upgradeScripts = upgradeScriptsUnsorted.ToDictionary(kv => new Version(kv.Key), kv => kv.Value);
					// Item2 keeps the key text exactly as written, and that text is what the
					// template and DbInfo receive as the new version.
					_orderedKeyList = temp.Select(v => new Tuple<Version, string>(v.Item1, v.Item2)). ToList();
				}
			}
		}

		private void init()
		{
			// No scripts defined, no upgrade possible
			if (_orderedKeyList.Count == 0)
			{
				_neverUpgrade = true;
				return;
			}

			// Read info from db
			_forestDb.Open();

			// Each early return leaves exactly one flag set for TryUpgradeForestDb to act on; the
			// connection stays open until end is called.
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

			// Last upgrade version is the last element of orderedKeyList
			_latestPatchVersion = _orderedKeyList[_orderedKeyList.Count - 1].Item1;

			// Find first upgrade script to run
			_scriptIndex = 0;
			// Skips every script at or below the current version. For example, with current 1.2.5
			// and scripts 1.2.3, 1.2.5 and 1.2.7, _scriptIndex ends at 2; if no script is newer,
			// it equals the count.
			while (_scriptIndex < _orderedKeyList.Count && _currentDbVersion.CompareTo(_orderedKeyList[_scriptIndex].Item1) >= 0)
			{
				_scriptIndex += 1;
			}
		}

		private void end()
		{
			_forestDb.Close();
		}

		private bool dbUpgradeNeeded()
		{
			// If the current version is smaller than the latest upgrade output
			// then an upgrade is needed
			if(_currentDbVersion.CompareTo(_latestPatchVersion) < 0)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region Public methods
		public static bool TryUpgradeForestDb(DBInfo dbInfo, string upgradeFilePath = null, IWin32Window owner = null)
		{
			// True lets loading continue; without connection info there is nothing to upgrade.
			if (dbInfo == null)
				return true;

			if (_upgradeDeclined.Contains(dbInfo.ConnectionString))
				return false;

			// Set up shorthand handles
			OutputWindowPane pane = OutputWindow.Instance.GetPane("General");

			// Initialize an instance of this class
			var instance = new ForestDbUpgrader(dbInfo, upgradeFilePath);			
			// The constructor runs before this try, so an exception it throws, such as one from an
			// invalid version key, reaches the caller instead of the message box below.
			try
			{
				instance.init();
				if (instance._neverUpgrade)
				{
					return true;
				}
									
				string databaseName = instance._forestDb.DatabaseName;

				if (instance._unknownDbType)
				{
					pane.Clear();
					pane.Activate();
					pane.OutputString("Database '{0}' could not be upgraded because it was not recognized as a valid forest database.", DBFactory.GetDB(dbInfo).DatabaseName);
					MessageBox.Show(String.Format(Resource1.ForestDbUpgrader_NotRecognized, databaseName),
						"Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return true;
				}

				if (instance._unknownVersion)
				{
					pane.Clear();
					pane.Activate();
					pane.OutputString("Database '{0}' could not be upgraded because the current database version could not be determined.", databaseName);
					MessageBox.Show(String.Format(Resource1.ForestDbUpgrader_IndeterminateVersion, databaseName),
						"Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return true;
				}

				var currentDbVersion = instance._currentDbVersion;
				var upgradeVersion = instance._latestPatchVersion;
				if (!instance.dbUpgradeNeeded())
				{
					return true;
				}

				// Ask if upgrade is to be done
				DialogResult outcomeDlg = new HeurekaMessageBox(
					String.Format(Resource1.ForestDbUpgrader_DatabaseUpdateMessage, databaseName, currentDbVersion, upgradeVersion),
					Resource1.ForestDbUpgrader_DialogTitle,
					Resource1.ForestDbUpgrader_UpgradeButton,
					Resource1.ForestDbUpgrader_NotUpgradeButton,
					MessageBoxIcon.Warning
				).ShowDialog(owner);

				// Cancel records the decline and falls through to return false; any result other
				// than OK also ends with false.
				if(outcomeDlg == DialogResult.Cancel)
				{
					pane.Clear();
					pane.Activate();
					pane.OutputString(Resource1.ForestDbUpgrader_ForestDbRequiredMessage, databaseName);
					_upgradeDeclined.Add(dbInfo.ConnectionString);
				}

				if(outcomeDlg == DialogResult.OK)
				{
					// Do upgrade
					pane.Clear();
					pane.Activate();

					if (currentDbVersion.CompareTo(new Version("0.8.0.1")) < 0)
					{
						pane.OutputString("Database '{0}' is too old to be automatically upgraded.", databaseName);
						MessageBox.Show(String.Format(Resource1.ForestDbUpgrader_DatabaseTooOld, databaseName),
							"Forest Db Upgrade Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}

					// ShowDialog blocks until the dialog closes; the outcome is then read from the
					// flags that upgradeDb sets.
					var upgradeForm = new ProgressForm(instance);
					upgradeForm.ShowDialog();

					if (instance._upgradeSucceeded)
					{
						var upgradeSuccess = String.Format(Resource1.ForestDbUpgrader_UpgradeSuccess, databaseName, upgradeVersion);
						pane.OutputString(upgradeSuccess);
						MessageBox.Show(upgradeSuccess, "Forest Db Upgrade Succeeded", MessageBoxButtons.OK, MessageBoxIcon.Information);

						// Continue loading
						return true;
					}
					else if (instance._upgradeAborted)
					{
						var aborted = "The upgrade was aborted by user.";
						pane.OutputString(aborted);
						MessageBox.Show(aborted, "Forest Db Upgrade Aborted", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{
						// The last recorded result belongs to the script whose failure triggered
						// the rollback, which is why the database is still at its starting
						// version.
						var last = instance._upgradeResults.Count - 1;
						var status = instance._upgradeResults[last].Item1;
						var version = instance._upgradeResults[last].Item2;
						var message = instance._upgradeResults[last].Item3;
						pane.OutputString("An error occured while upgrading database '{0}'. No changes were made and database remains at version {1}.", databaseName, currentDbVersion);
						MessageBox.Show(string.Format(Resource1.ForestDbUpgrader_UnknownError, databaseName, status, Environment.NewLine, message),
							"Forest Db Upgrade Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

			}
			catch (Exception e)
			{
				// Any exception from init, the dialogs or the version check ends here, and the
				// method falls through to return false.
				MessageBox.Show(String.Format("An error occured during database upgrade of '{0}'. {1}{2}", 
					DBFactory.GetDB(dbInfo).DatabaseName, Environment.NewLine, e.Message), "Forest Db Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				// Closes the connection that init opened, on every path including the early
				// returns.
				instance.end();
			}

			// The loading will not continue
			return false;
		}

		private void upgradeDb()
		{
			if (_orderedKeyList.Count == 0)
				return;

			_upgradeResults = new List<Tuple<string, string, string>>();
			bool upgradeFailed = false;
			// A single transaction spans all remaining scripts, so a failure in any of them also
			// undoes the scripts applied earlier in this run.
			var dbTran = _forestDb.Connection.BeginTransaction(IsolationLevel.ReadCommitted);
			while (_scriptIndex < _orderedKeyList.Count)
			{
				// Get previous version and current
				var previous = _scriptIndex > 0 ? _orderedKeyList[_scriptIndex - 1] : new Tuple<Version, string>(new Version(), string.Empty);
				var topatch = _orderedKeyList[_scriptIndex];
				var sqlscript = _upgradeScripts[topatch.Item1];
				OnStatusChanged(string.Format(Resource1.ForestDbUpgrader_upgradingDatabase, topatch.Item1), 1);

				string status = "";
				string statusMsg = "";
				// Splits the script at GO separators, which are batch separators rather than SQL;
				// each batch is then sent on its own inside the template.
				IEnumerable<string> dbscripts = sqlscript.SplitRegex(@"\sGO(?:\s+|$)");
				try
				{
					foreach (string script in dbscripts)
					{
						if (!string.IsNullOrWhiteSpace(script))
						{
							// Because of the problem below with regexp in SQL Statements, we currently have
							// to upgrade both new and old version numbers till all upgrades has had a new upgrade number
							string previousVersionString = previous.Item1.ToString();
							// Each batch is tried first with the previous version as Version
							// prints it, then with a zero inserted before its last part, for
							// example 1.2.7 and then 1.2.07. The first attempt that does not
							// return ERR ends the loop.
							for(int i = 0; i < 2; i++)
							{
								if(i == 1)
								{
									previousVersionString = addLeadingZeroToVersion(previousVersionString);
								}

								var sqlToRun = String.Format(ScriptTemplate, previousVersionString, topatch.Item2, script);

								var statusCmd = _forestDb.BuildCommand(dbTran, sqlToRun);
								statusCmd.CommandTimeout = 300;
								// Only the first column of the first row is read; a null result,
								// or any value not starting with ERR, counts as success.
								object o = statusCmd.ExecuteScalar();	// Read first status column
								if (null != o && o.ToString().StartsWith("ERR"))
								{
									status = o.ToString();
									upgradeFailed = true;
								} else
								{
									status = "";
									upgradeFailed = false;
									break;
								}
							}

							// Check if user clicked 'Abort'
							if (OnProgressChanged())
							{
								_upgradeAborted = true;
								upgradeFailed = true;
							}
							if (upgradeFailed)
								break;
						}
					}

					// Once every batch of a script succeeds, DbInfo is stamped with that script's
					// version inside the same transaction.
					if (!upgradeFailed)
					{
						string updateSql = String.Format(UpgradeFinalizeScript, topatch.Item2);
						using (IDataReader tempReader = _forestDb.BuildCommand(dbTran, updateSql).ExecuteReader())
						{
							tempReader.Read();
							status = tempReader.GetString(0);
							statusMsg = tempReader.GetString(1);
							tempReader.Close();
						}
					}
				}
				catch (Exception e)
				{
					// An exception becomes an EXC result, so the loop records it and rolls back
					// instead of letting it propagate.
					status = "EXC";
					statusMsg = e.GetType().Name + ": " + e.Message;
					upgradeFailed = true;
				}

				_upgradeResults.Add(new Tuple<string, string, string>(topatch.Item1.ToString(), status, statusMsg));
				if (upgradeFailed)
				{
					dbTran.Rollback();
					dbTran = null;
					break;
				}
				_scriptIndex += 1;
			}

			// dbTran is null only after a rollback, so reaching Commit means every pending script
			// succeeded, or that none was pending.
			if (dbTran != null)
			{
				// We shall not commit changes until last update has been performed successfully
				dbTran.Commit();
				_upgradeSucceeded = true;
			}
		}

		private string addLeadingZeroToVersion(string prevVersion)
		{
			// Find last index of ".", e.g. in 1.2.0.7
			int index = prevVersion.LastIndexOf(".");
			// For example "1.2.7" gives "1.2.07". A string without a dot gets the zero in front,
			// because LastIndexOf returns -1.
			return prevVersion.Substring(0, index + 1) + "0" + prevVersion.Substring(index + 1);
		}
		#endregion

		#region LongRunningOperationBase Members

		public override void DoWork()
		{
			this.upgradeDb();
		}

		public override int NumberOfBigSteps
		{
			// Counts the scripts from _scriptIndex to the end, so the value shrinks as upgradeDb
			// advances the index.
			get { return _orderedKeyList.Count - _scriptIndex; }
		}
		#endregion
	}
}

/*
 * Creates a new database from a structure script and a data set as a three-step long-running
 * operation, writing timestamped log lines to the General output pane and raising status for each
 * step. DoWork calls restore, which refuses a database that already exists, then creates the
 * database, builds its structure and inserts the default data, calling OnProgressChanged between
 * steps. If a step throws or OnProgressChanged returns true, the partially created database is
 * dropped. The database handle is disposed on every path.
 */
using System;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using System.Data;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
	public class DatabaseCreator : LongRunningOperationBase
	{
		#region Private variables
		/// <summary>
		/// Assigned in restore, not in the constructor, so it is only usable once DoWork has
		/// started.
		/// </summary>
		private OutputWindowPane _pane;
		private DBInfo _dbInfo;
		private string _dbStructure;
		private DataSet _defaultData;
		#endregion

		public DatabaseCreator(DBInfo dbInfo, string dbStructure, DataSet defaultData)
		{
			_dbInfo = dbInfo;
			_dbStructure = dbStructure;
			_defaultData = defaultData;
		}

		private void restore()
		{
			// Set up shorthand handles
			_pane = OutputWindow.Instance.GetPane("General");
			_pane.Clear();
			_pane.Activate();

			// Set default values
			bool error = false;
			string errorMessage = string.Empty;

			// Open connections to DB
			DBBase heurekaDb = DBFactory.GetDB(_dbInfo);
			try
			{
				OnStatusChanged(global::MultiLang.ml.ml_string(72,Resource1.DatabaseCreator_msg_creatingDb), numberOfSteps: 1);
				// This check sits outside the inner try, so an existing database is reported
				// without reaching the cleanup that would drop it.
				if (heurekaDb.Exists())
				{
					throw new HeurekaDBErrorException(String.Format(Resource1.DatabaseCreator_msg_dbAlreadyExists, heurekaDb.DatabaseName));
				}

				try 	// Remove partially restored database upon error
				{
					_pane.OutputString(DateTime.Now.ToString() + ": " + Resource1.DatabaseCreator_msg_creatingDb);
					heurekaDb.CreateDatabase();

					// A true result stops the run, and setting error makes the inner finally drop
					// the database just created.
					if (OnProgressChanged())
					{
						error = true;
						return;
					}

					OnStatusChanged(Resource1.DatabaseCreator_msg_creatingDbStructure, numberOfSteps: 1);
					_pane.OutputString(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + ": " + Resource1.DatabaseCreator_msg_creatingDbStructure);
					heurekaDb.CreateDatabaseStructure(_dbStructure);

					if (OnProgressChanged())
					{
						error = true;
						return;
					}

					OnStatusChanged(Resource1.DatabaseCreator_msg_insertingData, numberOfSteps: 1);
					_pane.OutputString(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + ": " + Resource1.DatabaseCreator_msg_insertingData);
					heurekaDb.InsertData(_defaultData);

					// Completed successfully
					_pane.OutputString(DateTime.Now.ToString() + ": " + Resource1.DatabaseCreator_msg_dbCreateSuccess);
				}
				catch (Exception e)
				{
					// Progress is reported once more before logging; its return value is ignored
					// because the exception is rethrown anyway.
					OnProgressChanged();
					errorMessage = Resource1.DatabaseCreator_msg_createDbFailed + e.Message;
					_pane.OutputString(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + ": " + errorMessage);

					error = true;
					// throw keeps the stack trace of the rethrown exception.
					throw;
				}
				finally
				{
					// Reached both for rethrown exceptions and for early returns after
					// OnProgressChanged; on success error stays false and the database is kept.
					if (error == true)
					{
						try
						{
							_pane.OutputString(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + ": " + Resource1.DatabaseCreator_msg_dbFailedRemovingPartiallyCreated);
							removeDatabase(heurekaDb);
						}
						catch (Exception e)
						{
							string message = Resource1.DatabaseCreator_msg_errorWhileRemoving + e.Message + Resource1.DatabaseCreator_msg_pleaseRemoveManually;
							_pane.OutputString(message);
							// Throwing from this finally replaces the exception that was
							// propagating with one telling the user to remove the database
							// manually.
							throw new HeurekaDBErrorException(message);
						}
					}
				}
			}
			finally
			{
				if (heurekaDb != null)
				{
					heurekaDb.Dispose();
				}
			}

		}

		private void removeDatabase(DBBase db)
		{
			db.DropDatabase();
		}

		#region LongRunningOperationBase Members

		public override void DoWork()
		{
			this.restore();
		}

		public override int NumberOfBigSteps
		{
			// Matches the three OnStatusChanged calls in restore, each announcing one step.
			get { return 3; }
		}

		#endregion
	}
}

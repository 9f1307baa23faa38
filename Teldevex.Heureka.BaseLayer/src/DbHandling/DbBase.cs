/*
 * Provides the shared part of provider-specific database access: it holds one lazily created
 * connection built from the connection string, records the latest failure in LastException, and
 * offers helpers for validating names, reading type, version and upgrade metadata, building
 * adapters and commands, and creating or extending tables. Subclasses supply the connection,
 * commands, adapters and the hooking of adapter row events. Row-event handlers are stored per
 * adapter in two tables and are dispatched through Adapter_Updated and Adapter_Updating. Some
 * helpers open and close the connection around their own work. Others run commands without opening
 * it, so the caller must open it first.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.DBBuilders;
using Teldevex.Heureka.BaseLayer.Database.Common;
using System.Runtime.Remoting.Messaging;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
	public abstract class DBBase : IDisposable, IDbFileHandler
	{
		public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);

		public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);

		#region abstract methods

		public abstract DbProvider DbProvider { get; }

		public abstract DbBuilderBase DbBuilder { get; }

		public abstract bool Exists();

		public abstract bool UserHasPermission(DBPermission permission);

		public abstract void CreateDatabase();

		public abstract void DropDatabase();

		public abstract void CreateDatabaseStructure(string script);

		public abstract void InsertData(DataSet dataSet);
		public abstract void AddExtendedPropertyToDatabase(string name, string value);

		public abstract DbDataAdapter BuildDbAdapter(IDbTransaction tx, string selectCommand);

		public abstract DbDataAdapter BuildDbAdapter(IDbTransaction tx, IDbCommand selectCommand, bool selectOnly, IDictionary<string, string> columnToTables);
		public abstract IDbCommand BuildCommand(IDbTransaction tx, string commandText, params string[] parameters);
		public abstract IDbCommand BuildCommandTextNoParameter(string commandText);
		public abstract IDbCommand BuildSPCommandNoParameter(string commandText);

		public abstract DbCommand CreateCommand();

		protected abstract void AttachRowUpdatedEventHandler(IDbDataAdapter adapter);

		protected abstract void DetachRowUpdatedEventHandler(IDbDataAdapter adapter);

		protected abstract void AttachRowUpdatingEventHandler(IDbDataAdapter adapter);

		protected abstract void DetachRowUpdatingEventHandler(IDbDataAdapter adapter);

		protected abstract DbConnection createConnection(string connectionString);

		public abstract IEnumerable<DbFileInfo> FileInfos { get; }

		public abstract void ShrinkFile(DbFileInfo info, int size);

		public abstract void SetQueryTimeout(int seconds);
		#endregion

		/// <summary>
		/// GetIdentity runs this command, and BeginTransaction binds it to each new transaction so
		/// that it executes inside that transaction. It stays null until a subclass assigns it.
		/// </summary>
		protected IDbCommand CmdGetIdentity;

		private string _fullDatabaseName;
		private string _databaseName;
		private DbConnection _connection;
		private Exception _lastException;
		private string _connectionString;
		/// <summary>
		/// Each table maps an adapter to its single handler. Hashtable.Add throws ArgumentException
		/// if the same adapter is registered twice, so remove a registration before adding it
		/// again.
		/// </summary>
		private Hashtable _updatedDelegates;
		private Hashtable _updatingDelegates;

		protected DBBase(string connectionString)
		{
			_connectionString = connectionString;
			_updatedDelegates = new Hashtable();
			_updatingDelegates = new Hashtable();
		}

		public string ConnectionString
		{
			get { return _connectionString; }
		}

		/// <summary>
		/// Match finds the first run of identifier characters, so comparing its length with the
		/// whole name rejects any stray character. For example, "my-db" matches "my" (2 against 5),
		/// and "1db" matches "db" (2 against 3). An empty name has a zero-length match, which
		/// equals its length of 0, so the empty case is left to the next check.
		/// </summary>
		public virtual bool IsConnectionValid(bool emptyDatabaseName)
		{
			Regex identifier = new Regex(@"[a-zA-ZåäöÅÄÖ_][a-zA-ZåäöÅÄÖ0-9_]*");
			if (identifier.Match(DatabaseName).Length != DatabaseName.Length)
			{
				_lastException = new HeurekaDBErrorException(global::MultiLang.ml.ml_string(74, "The selected database name is not valid. Database name can only contain the following characters: a-ö, A-Ö, and _ (underscore)."));
				return false;
			}

			// With emptyDatabaseName true, an empty name is accepted as valid.
			if (!emptyDatabaseName && DatabaseName.Length == 0)
			{
				_lastException = new HeurekaDBErrorException("Database name is not given");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Queries the database for the type by looking in a table that contains other database info.
		/// </summary>
		/// <returns></returns>
		public HeurekaDBType GetDatabaseType()
		{
			return GetDatabaseType(DatabaseName);
		}
		public HeurekaDBType GetDatabaseType(string dbToQuery)
		{
			// wasOpen makes sure that only a connection opened here gets closed in the finally
			// block, so a connection the caller already had open stays open.
			bool wasOpen = true;
			if (connectionObject.State != ConnectionState.Open)
			{
				Open();
				wasOpen = false;
			}
			try
			{
				// The lookups run in order: first the DatabaseType row of DbInfo, which is queried
				// only when both the Property and Value columns exist, then the database's
				// extended property. A query whose IF fails returns no result, so ExecuteScalar
				// gives null and the loop moves on. escapeIdentifier keeps the name inside its
				// brackets.
				List<IDbCommand> commands = new List<IDbCommand>()
				{
					BuildCommandTextNoParameter(string.Format(
						"IF((SELECT COUNT(*) FROM [{0}].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DbInfo' AND (COLUMN_NAME = 'Property' OR COLUMN_NAME = 'Value')) = 2)" +
						"   SELECT [Value] FROM [{0}].[dbo].[DbInfo]   WHERE [Property] = 'DatabaseType'", escapeIdentifier(dbToQuery))),
					BuildCommandTextNoParameter(string.Format(
						"SELECT [Value] FROM [{0}]..fn_listextendedproperty('Heureka Database Type', default, default, default, default, default, default) ", escapeIdentifier(dbToQuery)))
				};

				foreach (IDbCommand command in commands)
				{
					object scalar = command.ExecuteScalar();
					// The first string result decides the outcome, even if it matches no known
					// type. For example, "forestdatabase" in any case gives ForestDatabase, while
					// "other" gives NotSpecified without trying the second query.
					if (scalar is string)
					{
						string result = scalar.ToString().ToLower();
						if (result == HeurekaDBType.ForestDatabase.ToString().ToLower())
							return HeurekaDBType.ForestDatabase;
						else if (result == HeurekaDBType.ResultDatabase.ToString().ToLower())
							return HeurekaDBType.ResultDatabase;
						else
							return HeurekaDBType.NotSpecified;
					}
				}

				return HeurekaDBType.NotSpecified;
			}
			finally
			{
				if (!wasOpen)
					Close();
			}
		}

		/// <summary>
		/// Queries the database for the updated version by looking in a table that contains other database info. Should only be used when HeurekaController is active and not
		/// in the BuildingHandler.
		/// </summary>
		/// <returns></returns>
		public Version GetDatabaseVersion()
		{
			// This method does not open the connection, so the caller must open it. The DbInfo
			// ApplicationVersion row is tried first, then the ApplicationVersion column of the
			// Version table.
			List<IDbCommand> commands = new List<IDbCommand>()
			{
				BuildCommandTextNoParameter(string.Format(
					"IF((SELECT COUNT(*) FROM [{0}].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DbInfo' AND (COLUMN_NAME = 'Property' OR COLUMN_NAME = 'Value')) = 2)" +
					"   SELECT [Value] FROM [{0}].[dbo].[DbInfo] WHERE [Property] = 'ApplicationVersion'", escapeIdentifier(DatabaseName))),
				BuildCommandTextNoParameter(string.Format(
					"IF EXISTS (SELECT * FROM [{0}].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Version' AND COLUMN_NAME = 'ApplicationVersion')" +
					"   SELECT [ApplicationVersion] FROM [{0}].[dbo].[Version]", escapeIdentifier(DatabaseName)))
			};

			string dbVersion = null;
			foreach (IDbCommand command in commands)
			{
				object scalar = command.ExecuteScalar();
				if (scalar is string)
				{
					dbVersion = scalar as string;
					break;
				}
			}

			// For database 0.1.0.0 switch to 1.0.0.0
			if (dbVersion == "0.1.0.0")
				dbVersion = "1.0.0.0";

			if (dbVersion != null)
				return new Version(dbVersion);

			return null;
		}

		/// <summary>
		/// Queries the database for the updated version by looking in a table that contains other database info. 
		/// If the OZ has requested the database never to update then the database returns true and should not be updated.
		/// </summary>
		/// <returns>True if the database never should be updated</returns>
		public bool GetNeverUpgradeFlag()
		{
			List<IDbCommand> commands = new List<IDbCommand>();
			commands.Add(BuildCommandTextNoParameter(string.Format(
				"IF((SELECT COUNT(*) FROM [{0}].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DbInfo' AND (COLUMN_NAME = 'Property' OR COLUMN_NAME = 'Value')) = 2)" +
				"   SELECT [Value] FROM [{0}].[dbo].[DbInfo] WHERE [Property] = 'NeverUpgrade'", escapeIdentifier(DatabaseName))));

			// Only the text "true", in any letter case, counts as set. A null result, a DBNull
			// value or any other string gives false.
			string dbNeverUpgradeFlag = commands[0].ExecuteScalar() as string;
			if (dbNeverUpgradeFlag != null)
				if (dbNeverUpgradeFlag.ToUpper() == "TRUE")
					return true;

			return false;
		}

		public void AddRowUpdatedEventHandler(IDbDataAdapter adapter, RowUpdatedEventHandler handler)
		{
			// Adapter_Updated looks up the handler by the event sender, so the handler fires only
			// for events raised with this adapter as the sender.
			_updatedDelegates.Add(adapter, handler);
			AttachRowUpdatedEventHandler(adapter);
		}

		public void AddRowUpdatedEventHandler(DbDataAdapter adapter, RowUpdatedEventHandler handler)
		{
			_updatedDelegates.Add(adapter, handler);
			AttachRowUpdatedEventHandler(adapter);
		}

		public void RemoveRowUpdatedEventHandler(IDbDataAdapter adapter)
		{
			// Removal works even for adapters that were never registered, and the subclass detach
			// runs in either case.
			if (_updatedDelegates.ContainsKey(adapter))
				_updatedDelegates.Remove(adapter);
			DetachRowUpdatedEventHandler(adapter);
		}

		public void RemoveRowUpdatedEventHandler(DbDataAdapter adapter)
		{
			if (_updatedDelegates.ContainsKey(adapter))
				_updatedDelegates.Remove(adapter);
			DetachRowUpdatedEventHandler(adapter);
		}

		public void AddRowUpdatingEventHandler(IDbDataAdapter adapter, RowUpdatingEventHandler handler)
		{
			_updatingDelegates.Add(adapter, handler);
			AttachRowUpdatingEventHandler(adapter);
		}

		public void AddRowUpdatingEventHandler(DbDataAdapter adapter, RowUpdatingEventHandler handler)
		{
			_updatingDelegates.Add(adapter, handler);
			AttachRowUpdatingEventHandler(adapter);
		}

		public void RemoveRowUpdatingEventHandler(IDbDataAdapter adapter)
		{
			if (_updatingDelegates.ContainsKey(adapter))
				_updatingDelegates.Remove(adapter);
			DetachRowUpdatingEventHandler(adapter);
		}

		public void RemoveRowUpdatingEventHandler(DbDataAdapter adapter)
		{
			if (_updatingDelegates.ContainsKey(adapter))
				_updatingDelegates.Remove(adapter);
			DetachRowUpdatingEventHandler(adapter);
		}

		public DbConnection Connection
		{
			get
			{
				return _connection;
			}
		}

		public string FullDatabaseName
		{
			get
			{
				return _fullDatabaseName;
			}
		}

		/// <summary>
		/// This returns the same value as FullDatabaseName, which SetName sets. The Ldf property
		/// below does the same.
		/// </summary>
		public string FullDatabaseFileNameMdf
		{
			get
			{
				return _fullDatabaseName;
			}
		}

		public string FullDatabaseFileNameLdf
		{
			get
			{
				return _fullDatabaseName;
			}
		}

		public string DatabaseName
		{
			get
			{
				return _databaseName;
			}
		}

		public Exception LastException
		{
			get { return _lastException; }

			protected set { _lastException = value; }
		}

		/// <summary>
		/// Return true if this is a valid and existing database with
		/// our connectionstring
		/// </summary>
		/// <returns></returns>
		public bool IsValid()
		{
			bool rt = false;
			_lastException = null;
			if (connectionObject != null)
			{
				try
				{
					Open();
					rt = true;
				}
				catch (DbException ex)
				{
					_lastException = ex;
					rt = false;
				}
				finally
				{
					Close();
				}
			}
			return rt;
		}

		/// <summary>
		/// Queries the database for all tables. Compares with a provided list of required tables.
		/// </summary>
		/// <param name="tables">The list of required tables</param>
		/// <param name="canBeEmpty">True if selected database can be empty (no selected database indicates new)</param>
		/// <returns></returns>
		public bool IsValid(string[] tables, bool canBeEmpty)
		{
			if (connectionObject == null)
				return false;

			try
			{
				List<string> existingTables;
				// An invalid name is treated as a database with no tables, so with canBeEmpty set
				// the method still returns true.
				if (!IsConnectionValid(false))
				{
					existingTables = new List<string>();
				}
				else
				{
					try
					{
						Open();
						existingTables = DbBuilder.GetTableNames();
					}
					finally
					{
						Close();
					}
				}
				if (canBeEmpty && existingTables.Count == 0)
					return true;

				foreach (string table in tables)
				{
					// Contains is case-sensitive, so the upper-cased required name must appear
					// exactly in GetTableNames' list. The first missing table is recorded and
					// stops the check. An empty tables array gives true.
					if (!existingTables.Contains(table.ToUpper()))
					{
						SetLastException(new ApplicationException("One or more required tables in the selected database not found, missing table: " + table));
						return false;
					}
				}
				return true;
			}
			catch (DbException e)
			{
				SetLastException(e);
				return false;
			}
		}

		public IDataReader GetReader(string command)
		{
			IDbCommand cmd = BuildCommandTextNoParameter(command);
			// The connection is not opened here, and the caller owns the returned reader and must
			// close it.
			return cmd.ExecuteReader();
		}

		public DbDataAdapter BuildDbAdapter(string selectCommand)
		{
			// These overloads fill in defaults before reaching the abstract builder: no
			// transaction, selectOnly false and a null columnToTables map.
			return BuildDbAdapter(null, selectCommand);
		}

		public DbDataAdapter BuildDbAdapter(IDbCommand selectCommand)
		{
			return BuildDbAdapter(null, selectCommand);
		}

		public DbDataAdapter BuildDbAdapter(IDbTransaction tx, IDbCommand selectCommand)
		{
			return BuildDbAdapter(tx, selectCommand, false);
		}

		public DbDataAdapter BuildDbAdapter(IDbTransaction tx, IDbCommand selectCommand, bool selectOnly)
		{
			return BuildDbAdapter(tx, selectCommand, selectOnly, null);
		}
		public IDbCommand BuildCommand(string commandText, params string[] parameters)
		{
			return BuildCommand(null, commandText, parameters);
		}

		public DbCommand BuildDbCommand(string commandText, params string[] parameters)
		{
			// The cast throws InvalidCastException unless the subclass's BuildCommand returns a
			// DbCommand.
			return (DbCommand)BuildCommand(null, commandText, parameters);

		}

		public void SetParam(IDbCommand command, string parameterName, object parameterValue)
		{
			((IDbDataParameter)command.Parameters[parameterName]).Value = parameterValue;
		}

		public virtual void SetParams(IDbCommand command, params object[] values)
		{
			// Values are assigned by position, up to the shorter of the two lengths. For example,
			// with 3 parameters and 2 values, the third parameter keeps its previous value, and
			// extra values are ignored.
			for (int i = 0; i < Math.Min(command.Parameters.Count, values.Length); i++)
				((IDbDataParameter)command.Parameters[i]).Value = values[i];
		}

		public void Close()
		{
			// Reading connectionObject creates the connection if none exists yet.
			connectionObject.Close();
		}

		public void Open()
		{
			try
			{
				// Open does nothing when the connection is already open. A failure is stored in
				// LastException and rethrown with its original stack trace.
				if (connectionObject.State != ConnectionState.Open)
					connectionObject.Open();
			}
			catch (Exception e)
			{
				LastException = e;
				throw;
			}
		}

		/// <summary>
		/// This method will setup the new transaction as the transaction to run CmdGetIdentity in when that is
		/// run. The call is redirected to DbConnection.BeginTransaction.
		/// </summary>
		/// <param name="il"></param>
		/// <returns></returns>
		public DbTransaction BeginTransaction(IsolationLevel il)
		{
			// This uses Connection, which stays null until connectionObject has been read, for
			// example by Open.
			DbTransaction tx = Connection.BeginTransaction(il);
			if (CmdGetIdentity != null)
				CmdGetIdentity.Transaction = tx;
			return tx;
		}

		public void SetTransaction(IDbDataAdapter da, IDbTransaction tx)
		{
			// Each of the four commands is given the transaction, and null commands are skipped.
			if (da.InsertCommand != null)
				da.InsertCommand.Transaction = tx;
			if (da.UpdateCommand != null)
				da.UpdateCommand.Transaction = tx;
			if (da.DeleteCommand != null)
				da.DeleteCommand.Transaction = tx;
			if (da.SelectCommand != null)
				da.SelectCommand.Transaction = tx;
		}

		public void SetConnection(DbDataAdapter da)
		{
			// Each non-null command is pointed at Connection, the same connection object that Open
			// and BeginTransaction use.
			if (da.InsertCommand != null)
				da.InsertCommand.Connection = Connection;
			if (da.UpdateCommand != null)
				da.UpdateCommand.Connection = Connection;
			if (da.DeleteCommand != null)
				da.DeleteCommand.Connection = Connection;
			if (da.SelectCommand != null)
				da.SelectCommand.Connection = Connection;
		}

		public void SetTransaction(DbDataAdapter da, IDbTransaction tx)
		{
			SetTransaction((IDbDataAdapter)da, tx);
		}

		public DataTable GetSchema(string table)
		{
			// KeyInfo makes the schema table include key and base-table columns, and TOP 1 limits
			// how much data is read. The connection must already be open. The reader is closed
			// before the schema is returned.
			IDataReader reader = BuildCommandTextNoParameter("SELECT TOP 1 * FROM [" + escapeIdentifier(table) + "]").ExecuteReader(CommandBehavior.KeyInfo);
			DataTable schema = reader.GetSchemaTable();
			reader.Close();
			return schema;
		}

		public virtual int GetIdentity()
		{
			// The unboxing cast needs the scalar to be a boxed int. Any other numeric type, or
			// null, throws.
			return (int)CmdGetIdentity.ExecuteScalar();
		}

		public void CreateOrExtendTable(DataTable table, bool changeDoubleToFloat = true)
		{
			// An empty query means nothing needs to be created or altered. Each step opens and
			// closes the connection itself, so a connection the caller had open ends up closed.
			string query = DbBuilder.CreateOrExtendTable(table, changeDoubleToFloat);
			if (query.Length > 0)
			{
				Open();
				BuildCommandTextNoParameter(query).ExecuteNonQuery();
				Close();
			}

			// Foreign keys are added after the table exists or has been extended, so the
			// constraint has its columns to refer to.
			addForeignKeyRelation(table);
			if (table.PrimaryKey.Length == 0)
				// table doesn't have a primary key we'll then add an index to the column that
				// has a foreign key constraint to related tables.
				addIndexToFirstForeignKeyColumn(table);
		}

		private void addForeignKeyRelation(DataTable table)
		{
			string query = DbBuilder.AddForeignKeyRelation(table);
			if (query.Length > 0)
			{
				Open();
				BuildCommandTextNoParameter(query).ExecuteNonQuery();
				Close();
			}
		}

		private void addIndexToFirstForeignKeyColumn(DataTable table)
		{
			// Only the first foreign key constraint is used. If it spans several columns, they all
			// go into one composite index.
			ForeignKeyConstraint fkConstraint = table.Constraints.OfType<ForeignKeyConstraint>().FirstOrDefault();
			if (fkConstraint != null)
			{
				string query = DbBuilder.AddIndexToColumn(table, fkConstraint.Columns.Select(c => c.ColumnName).ToArray());
				Open();
				BuildCommandTextNoParameter(query).ExecuteNonQuery();
				Close();
			}
		}

		protected void CreateColumnMap(IDbDataAdapter da)
		{
			// The reader's schema table has one row per selected column. BaseTableName is taken
			// from the first row, so for a select over several tables the first column's table
			// wins. The source table name "Table" is the default name that DataAdapter uses when
			// filling, and each column is mapped to the same name.
			using (IDataReader rdr = da.SelectCommand.ExecuteReader(CommandBehavior.KeyInfo))
			{
				DataTable rdrTable = rdr.GetSchemaTable();
				// If table is empty (or if adapter table is more than one table) dont add a mapping - use default
				// mapping for table instead!
				if (rdrTable.Rows.Count > 0)
				{
					// This is the table mapping of the adapter
					DataTableMapping map = new DataTableMapping("Table",
						(string)rdrTable.Rows[0]["BaseTableName"]);
					foreach (DataRow element in rdrTable.Rows)
					{
						string colName = (string)element["ColumnName"];
						map.ColumnMappings.Add(colName, colName);
					}
					da.TableMappings.Add(map);
				}
			}
		}

		protected void Adapter_Updated(object sender, RowUpdatedEventArgs e)
		{
			// Events from adapters with no registered handler are ignored.
			if (_updatedDelegates.ContainsKey(sender))
				((RowUpdatedEventHandler)_updatedDelegates[sender])(sender, e);
		}

		protected void Adapter_Updating(object sender, RowUpdatingEventArgs e)
		{
			if (_updatingDelegates.ContainsKey(sender))
				((RowUpdatingEventHandler)_updatingDelegates[sender])(sender, e);
		}

		protected void SetName(string name)
		{
			_fullDatabaseName = name;
		}

		protected void SetDatabaseName(string name)
		{
			_databaseName = name;
		}

		protected void SetLastException(Exception ex)
		{
			_lastException = ex;
		}

		protected DbConnection connectionObject
		{
			get
			{
				// The connection is created on first access. After Dispose clears it, the next
				// access builds a new one from the same connection string.
				if (_connection == null)
					_connection = createConnection(_connectionString);
				return _connection;
			}
		}

		private static string escapeIdentifier(string name)
		{
			// Each ']' is doubled so that a name stays inside its brackets; for example, "a]b"
			// becomes [a]]b]. Null is passed through unchanged.
			return name == null ? null : name.Replace("]", "]]");
		}
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			// With disposing false nothing is done. The finally block clears the field even if
			// Dispose throws, so a second call does nothing.
			if (disposing && _connection != null)
			{
				try
				{
					_connection.Dispose();
				}
				finally
				{
					_connection = null;
				}
			}
		}
		#endregion
	}
}

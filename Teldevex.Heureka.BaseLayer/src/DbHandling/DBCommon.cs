/*
 * The older ADO layer (DBBase) on the engines the forest and result databases run on besides
 * SQL Server: SQLite files and PostgreSQL, through their System.Data.Common providers. An adapter
 * built on a select of one table maps the default source table "Table" to that table
 * (as CreateColumnMap does) and, unless it only selects, gets INSERT, UPDATE and DELETE commands on the
 * table's key columns, as DBSql's builder makes them for SQL Server. Identifiers are quoted with
 * double quotes, which both engines take; values always travel as parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Npgsql;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public class DBCommon : DBBase
    {
        private readonly DbProvider _provider;
        private readonly DbProviderFactory _factory;
        private readonly string _sqliteFile;
        private readonly string _decryptedConnectionString;

        internal DBCommon(DbProvider provider, string connectionString)
            : base(connectionString)
        {
            _provider = provider;
            _decryptedConnectionString = Database.Common.DbConnectionStringBuilder.Decrypted(provider, connectionString);
            if (provider == DbProvider.SQLite)
            {
                _factory = SqliteFactory.Instance;
                _sqliteFile = new SqliteConnectionStringBuilder(connectionString).DataSource;
                SetDatabaseName(Path.GetFileNameWithoutExtension(_sqliteFile));
                SetName(_sqliteFile);
            }
            else
            {
                _factory = NpgsqlFactory.Instance;
                var builder = new NpgsqlConnectionStringBuilder(connectionString);
                SetDatabaseName(builder.Database ?? "");
                SetName(@"\\" + builder.Host + @"\" + builder.Database);
            }
        }

        public override DbProvider DbProvider => _provider;

        /// <summary>The table builder writes SQL Server's dialect (sys.indexes, sp_rename).</summary>
        public override DbBuilderBase DbBuilder => throw new NotSupportedException("Tables of a " + _provider + " database are made by its EF Core model.");

        public override bool Exists()
        {
            if (_provider == DbProvider.SQLite)
            {
                return File.Exists(_sqliteFile);
            }
            using (DbCommand command = maintenanceCommand("SELECT COUNT(*) FROM pg_database WHERE datname = @name"))
            {
                command.Parameters.Add(new NpgsqlParameter("@name", DatabaseName));
                try
                {
                    return Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
                catch (DbException e)
                {
                    SetLastException(e);
                    return false;
                }
                finally
                {
                    command.Connection.Dispose();
                }
            }
        }

        public override bool UserHasPermission(DBPermission permission)
        {
            return Exists();
        }

        public override void CreateDatabase()
        {
            if (Exists())
            {
                return;
            }
            if (_provider == DbProvider.SQLite)
            {
                using (var connection = new SqliteConnection(_decryptedConnectionString))
                {
                    connection.Open();
                }
                return;
            }
            runMaintenance("CREATE DATABASE " + quote(DatabaseName));
        }

        public override void DropDatabase()
        {
            if (!Exists())
            {
                return;
            }
            if (_provider == DbProvider.SQLite)
            {
                Close();
                File.Delete(_sqliteFile);
                return;
            }
            Close();
            NpgsqlConnection.ClearAllPools();
            runMaintenance("DROP DATABASE " + quote(DatabaseName));
        }

        public override void CreateDatabaseStructure(string script)
        {
            if (!Exists())
            {
                return;
            }
            Open();
            BuildCommandTextNoParameter(script).ExecuteNonQuery();
            Close();
        }

        /// <summary>Every row of every table, in one transaction.</summary>
        public override void InsertData(DataSet dataSet)
        {
            Open();
            using (DbTransaction tx = BeginTransaction(IsolationLevel.ReadCommitted))
            {
                foreach (DataTable table in dataSet.Tables)
                {
                    DataColumn[] columns = table.Columns.Cast<DataColumn>().ToArray();
                    DbCommand insert = command("INSERT INTO " + quote(table.TableName) + " (" + string.Join(", ", columns.Select(c => quote(c.ColumnName)))
                        + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", columns.Select(c => c.ColumnName), DataRowVersion.Current);
                    insert.Transaction = tx;
                    foreach (DataRow row in table.Rows)
                    {
                        for (int i = 0; i < columns.Length; i++)
                        {
                            insert.Parameters[i].Value = row[columns[i]];
                        }
                        insert.ExecuteNonQuery();
                    }
                }
                tx.Commit();
            }
            Close();
        }

        /// <summary>Extended properties are SQL Server's own; the other engines have none.</summary>
        public override void AddExtendedPropertyToDatabase(string name, string value)
        {
            throw new NotSupportedException("Extended properties are SQL Server's.");
        }

        public override DbDataAdapter BuildDbAdapter(IDbTransaction tx, string selectCommand)
        {
            DbCommand command = CreateCommand();
            command.CommandText = selectCommand;
            command.Connection = connectionObject;
            return BuildDbAdapter(tx, command, false);
        }

        public override DbDataAdapter BuildDbAdapter(IDbTransaction tx, IDbCommand selectCommand, bool selectOnly, IDictionary<string, string> columnToTables)
        {
            var select = (DbCommand)selectCommand;
            if (tx != null)
            {
                select.Transaction = (DbTransaction)tx;
            }
            var adapter = new CommonDataAdapter { SelectCommand = select };
            if (selectOnly && columnToTables == null)
            {
                return adapter;
            }

            DataRow[] columns = schema(select);
            // The rows go to the table of the first column, as DBSql's builder maps them.
            if (columns.Length > 0)
            {
                adapter.TableMappings.Add(new DataTableMapping("Table", columns[0]["BaseTableName"] as string ?? "Table"));
            }
            if (columnToTables != null)
            {
                columnToTables.Clear();
                foreach (DataRow column in columns)
                {
                    string name = (string)column["ColumnName"];
                    string key = name;
                    for (int suffix = 0; columnToTables.ContainsKey(key); suffix++)
                    {
                        key = name + suffix;
                    }
                    columnToTables.Add(key, column["BaseTableName"] as string ?? "");
                }
            }

            // Commands are made only for a select of a single table, as DBSql's builder does.
            string[] tables = columns.Select(c => c["BaseTableName"] as string).Distinct().ToArray();
            if (selectOnly || tables.Length != 1 || string.IsNullOrEmpty(tables[0]))
            {
                return adapter;
            }
            string table = quote(tables[0]);
            string[] written = columns.Where(c => !true.Equals(c["IsAutoIncrement"])).Select(c => (string)c["ColumnName"]).ToArray();
            string[] keys = columns.Where(c => true.Equals(c["IsKey"])).Select(c => (string)c["ColumnName"]).ToArray();

            adapter.InsertCommand = command("INSERT INTO " + table + " (" + string.Join(", ", written.Select(quote)) + ") VALUES ("
                + string.Join(", ", written.Select((c, i) => "@p" + i)) + ")", written, DataRowVersion.Current);
            if (keys.Length > 0)
            {
                string[] set = written.Except(keys).ToArray();
                string where = string.Join(" AND ", keys.Select((k, i) => quote(k) + " = @p" + (set.Length + i)));
                adapter.UpdateCommand = command("UPDATE " + table + " SET " + string.Join(", ", set.Select((c, i) => quote(c) + " = @p" + i)) + " WHERE " + where,
                    set, DataRowVersion.Current, keys);
                adapter.DeleteCommand = command("DELETE FROM " + table + " WHERE " + string.Join(" AND ", keys.Select((k, i) => quote(k) + " = @p" + i)),
                    new string[0], DataRowVersion.Original, keys);
            }
            foreach (DbCommand command in new[] { adapter.InsertCommand, adapter.UpdateCommand, adapter.DeleteCommand }.Where(c => c != null))
            {
                command.Transaction = select.Transaction;
            }
            return adapter;
        }

        /// <summary>
        /// The select's columns as the reader's schema table gives them. Microsoft.Data.Sqlite cannot
        /// describe a column of a recursive common table expression (SQLite names the expression as its
        /// table: "no such table"); there the names and tables come from the statement itself.
        /// </summary>
        private DataRow[] schema(DbCommand select)
        {
            try
            {
                using (IDataReader reader = select.ExecuteReader(CommandBehavior.KeyInfo))
                {
                    return reader.GetSchemaTable().Rows.Cast<DataRow>().ToArray();
                }
            }
            catch (SqliteException) when (_provider == DbProvider.SQLite)
            {
                var table = new DataTable();
                table.Columns.Add("ColumnName");
                table.Columns.Add("BaseTableName");
                table.Columns.Add("IsKey", typeof(bool));
                table.Columns.Add("IsAutoIncrement", typeof(bool));
                SQLitePCL.raw.sqlite3_prepare_v2(((SqliteConnection)select.Connection).Handle, select.CommandText, out SQLitePCL.sqlite3_stmt statement);
                using (statement)
                {
                    for (int i = 0; i < SQLitePCL.raw.sqlite3_column_count(statement); i++)
                    {
                        table.Rows.Add(SQLitePCL.raw.sqlite3_column_name(statement, i).utf8_to_string(),
                            SQLitePCL.raw.sqlite3_column_table_name(statement, i).utf8_to_string(), false, false);
                    }
                }
                return table.Rows.Cast<DataRow>().ToArray();
            }
        }

        /// <summary>
        /// A command on this connection whose parameters @p0, @p1, ... take the given source columns,
        /// then the key columns, which are always read at their original version.
        /// </summary>
        private DbCommand command(string text, IEnumerable<string> sourceColumns, DataRowVersion version, params string[] keyColumns)
        {
            DbCommand command = CreateCommand();
            command.CommandText = text;
            command.Connection = connectionObject;
            foreach (var (column, columnVersion) in sourceColumns.Select(c => (c, version)).Concat(keyColumns.Select(k => (k, DataRowVersion.Original))))
            {
                DbParameter parameter = _factory.CreateParameter();
                parameter.ParameterName = "@p" + command.Parameters.Count;
                parameter.SourceColumn = column;
                parameter.SourceVersion = columnVersion;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        public override IDbCommand BuildCommand(IDbTransaction tx, string commandText, params string[] parameters)
        {
            DbCommand command = CreateCommand();
            command.Connection = connectionObject;
            command.CommandText = string.Format(commandText, parameters);
            foreach (string name in parameters)
            {
                DbParameter parameter = _factory.CreateParameter();
                parameter.ParameterName = name;
                command.Parameters.Add(parameter);
            }
            command.Transaction = (DbTransaction)tx;
            return command;
        }

        /// <summary>
        /// On PostgreSQL a text value goes untyped, so that the server reads it as its column's type,
        /// as SQL Server converts it (the importers give time stamps as text).
        /// </summary>
        public override void SetParams(IDbCommand command, params object[] values)
        {
            base.SetParams(command, values);
            foreach (NpgsqlParameter parameter in command.Parameters.OfType<NpgsqlParameter>().Where(p => p.Value is string))
            {
                parameter.NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown;
            }
        }

        public override IDbCommand BuildCommandTextNoParameter(string commandText)
        {
            DbCommand command = CreateCommand();
            command.CommandText = commandText;
            command.CommandType = CommandType.Text;
            command.Connection = connectionObject;
            return command;
        }

        /// <summary>SQLite has no stored procedures: its command runs as text.</summary>
        public override IDbCommand BuildSPCommandNoParameter(string commandText)
        {
            IDbCommand command = BuildCommandTextNoParameter(commandText);
            command.CommandType = _provider == DbProvider.SQLite ? CommandType.Text : CommandType.StoredProcedure;
            return command;
        }

        public override DbCommand CreateCommand()
        {
            return _factory.CreateCommand();
        }

        public override int GetIdentity()
        {
            return Convert.ToInt32(CmdGetIdentity.ExecuteScalar());
        }

        protected override DbConnection createConnection(string connectionString)
        {
            DbConnection connection = _factory.CreateConnection();
            connection.ConnectionString = _decryptedConnectionString;
            CmdGetIdentity = connection.CreateCommand();
            CmdGetIdentity.CommandText = _provider == DbProvider.SQLite ? "SELECT last_insert_rowid()" : "SELECT lastval()";
            return connection;
        }

        protected override void AttachRowUpdatedEventHandler(IDbDataAdapter adapter)
        {
            ((CommonDataAdapter)adapter).RowUpdated += Adapter_Updated;
        }

        protected override void DetachRowUpdatedEventHandler(IDbDataAdapter adapter)
        {
            ((CommonDataAdapter)adapter).RowUpdated -= Adapter_Updated;
        }

        protected override void AttachRowUpdatingEventHandler(IDbDataAdapter adapter)
        {
            ((CommonDataAdapter)adapter).RowUpdating += Adapter_Updating;
        }

        protected override void DetachRowUpdatingEventHandler(IDbDataAdapter adapter)
        {
            ((CommonDataAdapter)adapter).RowUpdating -= Adapter_Updating;
        }

        /// <summary>The database's files are the engine's to manage; none is listed for shrinking.</summary>
        public override IEnumerable<DbFileInfo> FileInfos => Enumerable.Empty<DbFileInfo>();

        /// <summary>VACUUM gives the free pages back on both engines.</summary>
        public override void ShrinkFile(DbFileInfo info, int size)
        {
            Open();
            BuildCommandTextNoParameter("VACUUM").ExecuteNonQuery();
            Close();
        }

        /// <summary>Neither engine has SQL Server's server-wide remote query timeout.</summary>
        public override void SetQueryTimeout(int seconds)
        {
        }

        private static string quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>A command on PostgreSQL's maintenance database, where databases are made and dropped.</summary>
        private DbCommand maintenanceCommand(string text)
        {
            var builder = new NpgsqlConnectionStringBuilder(_decryptedConnectionString) { Database = "postgres", Pooling = false };
            var connection = new NpgsqlConnection(builder.ConnectionString);
            connection.Open();
            return new NpgsqlCommand(text, connection);
        }

        private void runMaintenance(string text)
        {
            using (DbCommand command = maintenanceCommand(text))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                finally
                {
                    command.Connection.Dispose();
                }
            }
        }

        /// <summary>DbDataAdapter with its row events, which Microsoft.Data.Sqlite does not ship.</summary>
        private sealed class CommonDataAdapter : DbDataAdapter
        {
            public event DBBase.RowUpdatedEventHandler RowUpdated;
            public event DBBase.RowUpdatingEventHandler RowUpdating;

            // The providers have no command batches: each row goes in its own statement, whatever size is asked.
            public override int UpdateBatchSize { get => 1; set { } }

            protected override void OnRowUpdated(RowUpdatedEventArgs value) => RowUpdated?.Invoke(this, value);

            protected override void OnRowUpdating(RowUpdatingEventArgs value) => RowUpdating?.Invoke(this, value);
        }
    }
}

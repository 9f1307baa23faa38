// SQL Server Compact (System.Data.SqlServerCe), a replacement doing the work over SQLite
// (Microsoft.Data.Sqlite): SQL Server Compact runs only on Windows, so the mobile inventory
// database is a SQLite file here. It keeps what the callers rely on: a database file created
// empty, "?" parameters bound by position, transactions, and values read back as the column's
// SQL Server type (uniqueidentifier as Guid, int as Int32, COUNT(*) as Int32, ...), with the
// reader's schema table laid out as SQL Server Compact's. Only the members the callers use.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : Exception
    {
        public SqlCeException(string message, int nativeError, Exception inner) : base(message, inner) { NativeError = nativeError; }

        public int NativeError { get; }
    }

    public class SqlCeEngine
    {
        readonly string _connectionString;

        public SqlCeEngine(string connectionString) { _connectionString = connectionString; }

        /// <summary>Creates the database file; it must not exist.</summary>
        public void CreateDatabase()
        {
            var builder = new SqliteConnectionStringBuilder(_connectionString);
            if (File.Exists(builder.DataSource))
                throw new SqlCeException($"The database file already exists: {builder.DataSource}", 25114, null);
            builder.Mode = SqliteOpenMode.ReadWriteCreate;
            using var connection = new SqliteConnection(builder.ToString());
            SqlCeConnection.Translate(connection.Open);
        }

        /// <summary>Files written here are always of the current version.</summary>
        public void Upgrade() { }
    }

    public class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Connection;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
            Connection = new SqliteConnection(new SqliteConnectionStringBuilder(connectionString) { Mode = SqliteOpenMode.ReadWrite }.ToString());
        }

        public string ConnectionString { get; }

        public void Open() => Translate(Connection.Open);

        public void Close() => Connection.Close();

        public SqlCeTransaction BeginTransaction() => new SqlCeTransaction(Connection.BeginTransaction());

        public void Dispose() => Connection.Dispose();

        internal static void Translate(Action action)
        {
            try
            {
                action();
            }
            catch (SqliteException ex)
            {
                // NativeError here carries SQLite's error code, not the native error number that
                // SQL Server Compact would report for the same failure.
                throw new SqlCeException(ex.Message, ex.SqliteErrorCode, ex);
            }
        }
    }

    public class SqlCeTransaction : IDisposable
    {
        internal readonly SqliteTransaction Transaction;

        internal SqlCeTransaction(SqliteTransaction transaction) { Transaction = transaction; }

        public void Commit() => Transaction.Commit();
        public void Rollback() => Transaction.Rollback();
        public void Dispose() => Transaction.Dispose();
    }

    public class SqlCeParameter
    {
        /// <summary>
        /// The constructor is internal in this stub, so parameters can only be made through the
        /// collection's Add, whereas the library's SqlCeParameter has public constructors.
        /// </summary>
        internal SqlCeParameter(string name, SqlDbType type) { ParameterName = name; SqlDbType = type; }

        public string ParameterName { get; }
        public SqlDbType SqlDbType { get; }
        public object Value { get; set; }
    }

    public class SqlCeParameterCollection : List<SqlCeParameter>
    {
        public SqlCeParameter Add(string parameterName, SqlDbType type)
        {
            var parameter = new SqlCeParameter(parameterName, type);
            Add(parameter);
            return parameter;
        }
    }

    public class SqlCeCommand : IDisposable
    {
        public SqlCeCommand() { }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public SqlCeConnection Connection { get; set; }
        public SqlCeTransaction Transaction { get; set; }
        public SqlCeParameterCollection Parameters { get; } = new SqlCeParameterCollection();

        public int ExecuteNonQuery()
        {
            using SqliteCommand command = create();
            return command.ExecuteNonQuery();
        }

        /// <summary>The first column of the first row, as its SQL Server type; null when there is no row.</summary>
        public object ExecuteScalar()
        {
            using SqliteCommand command = create();
            using SqliteDataReader reader = command.ExecuteReader();
            return reader.Read() ? SqlCeDataReader.ValueOf(reader, 0) : null;
        }

        public SqlCeDataReader ExecuteReader() => new SqlCeDataReader(create().ExecuteReader());

        /// <summary>
        /// Dispose does nothing in this stub, unlike the library's SqlCeCommand, which releases its
        /// resources when disposed.
        /// </summary>
        public void Dispose() { }

        /// <summary>The SQLite command, with each "?" outside quotes bound to the next parameter.</summary>
        internal SqliteCommand create()
        {
            SqliteCommand command = Connection.Connection.CreateCommand();
            command.Transaction = Transaction?.Transaction;
            var text = new StringBuilder();
            bool quoted = false;
            int next = 0;
            foreach (char c in CommandText)
            {
                if (c == '\'')
                    quoted = !quoted;
                if (c == '?' && !quoted)
                {
                    SqlCeParameter parameter = Parameters[next];
                    object value = parameter.Value is Guid guid ? guid.ToString() : parameter.Value ?? DBNull.Value;
                    command.Parameters.AddWithValue("@p" + next, value);
                    text.Append("@p").Append(next++);
                }
                else
                {
                    text.Append(c);
                }
            }
            command.CommandText = text.ToString();
            return command;
        }
    }

    public class SqlCeDataReader : IDisposable
    {
        readonly SqliteDataReader _reader;

        internal SqlCeDataReader(SqliteDataReader reader) { _reader = reader; }

        public int FieldCount => _reader.FieldCount;

        public bool Read() => _reader.Read();

        public string GetName(int ordinal) => _reader.GetName(ordinal);

        public object GetValue(int ordinal) => ValueOf(_reader, ordinal);

        /// <summary>
        /// One row a column, laid out as SQL Server Compact's: ColumnName, ColumnOrdinal,
        /// ColumnSize, NumericPrecision, NumericScale, IsUnique, IsKey, BaseColumnName,
        /// BaseSchemaName, BaseTableName, AllowDBNull, ProviderType (SqlDbType), DataType.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            DataTable sqliteSchema = _reader.GetSchemaTable();
            var schema = new DataTable("SchemaTable");
            foreach (string name in new[] { "ColumnName", "ColumnOrdinal", "ColumnSize", "NumericPrecision", "NumericScale", "IsUnique", "IsKey",
                                            "BaseColumnName", "BaseSchemaName", "BaseTableName", "AllowDBNull", "ProviderType", "DataType" })
                schema.Columns.Add(name, typeof(object));
            for (int i = 0; i < _reader.FieldCount; i++)
            {
                DataRow column = sqliteSchema.Rows[i];
                SqlDbType type = TypeOf(_reader.GetDataTypeName(i));
                schema.Rows.Add(_reader.GetName(i), i, column["ColumnSize"], column["NumericPrecision"], column["NumericScale"], column["IsUnique"], column["IsKey"],
                                column["BaseColumnName"], column["BaseSchemaName"], column["BaseTableName"], column["AllowDBNull"] is bool allowNull ? allowNull : true,
                                type, ClrTypeOf(type));
            }
            return schema;
        }

        public void Close() => _reader.Close();

        public void Dispose() => _reader.Dispose();

        /// <summary>The SQL Server type of a declared column type such as "nvarchar(25)"; undeclared (computed) columns count as int.</summary>
        internal static SqlDbType TypeOf(string declaredType)
        {
            string name = declaredType?.Split('(')[0].Trim() ?? "";
            return Enum.TryParse(name, true, out SqlDbType type) ? type : name.Equals("float", StringComparison.OrdinalIgnoreCase) ? SqlDbType.Float : SqlDbType.Int;
        }

        internal static Type ClrTypeOf(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.UniqueIdentifier: return typeof(Guid);
                case SqlDbType.Int: return typeof(int);
                case SqlDbType.SmallInt: return typeof(short);
                case SqlDbType.TinyInt: return typeof(byte);
                case SqlDbType.BigInt: return typeof(long);
                case SqlDbType.Bit: return typeof(bool);
                case SqlDbType.Real: return typeof(float);
                case SqlDbType.Float: return typeof(double);
                case SqlDbType.Decimal: case SqlDbType.Money: return typeof(decimal);
                case SqlDbType.DateTime: return typeof(DateTime);
                case SqlDbType.Image: case SqlDbType.VarBinary: case SqlDbType.Binary: return typeof(byte[]);
                default: return typeof(string);
            }
        }

        internal static object ValueOf(SqliteDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
                return DBNull.Value;
            return Convert(reader.GetValue(ordinal), ClrTypeOf(TypeOf(reader.GetDataTypeName(ordinal))));
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull || type.IsInstanceOfType(value))
                return value ?? DBNull.Value;
            if (type == typeof(Guid))
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    public class SqlCeDataAdapter
    {
        readonly SqlCeCommand _command;

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection) { _command = new SqlCeCommand(selectCommandText, connection); }

        /// <summary>Adds the selected rows to the table, each value converted to its column's type; missing columns are added.</summary>
        public int Fill(DataTable dataTable)
        {
            using SqlCeDataReader reader = _command.ExecuteReader();
            // The connection is not opened here, unlike the framework's data adapters, whose Fill
            // opens a closed connection itself and closes it again afterwards.
            int rows = 0;
            while (reader.Read())
            {
                DataRow row = dataTable.NewRow();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    object value = reader.GetValue(i);
                    DataColumn column = dataTable.Columns[reader.GetName(i)] ?? dataTable.Columns.Add(reader.GetName(i), value is DBNull ? typeof(string) : value.GetType());
                    row[column] = SqlCeDataReader.Convert(value, column.DataType);
                }
                dataTable.Rows.Add(row);
                rows++;
            }
            return rows;
        }
    }
}

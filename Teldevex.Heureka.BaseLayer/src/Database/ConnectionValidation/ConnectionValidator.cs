/*
 * Checks a connection string before the program uses it: whether the server (or, for SQLite, the
 * folder) answers, whether the database exists, which databases there are, whether it holds a
 * forest or a result database, and whether the login may create one. Each engine has its own
 * variant; Create picks it from the provider. A failed check returns false and keeps its exception
 * in LastException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;

public abstract class ConnectionValidator
{
    /// <summary>
    /// A table that only the forest database has, and one that only the result database has.
    /// </summary>
    protected const string FOREST_DB_TABLE = "Area";
    protected const string RESULT_DB_TABLE = "Simulation";

    protected ConnectionValidator(string connectionString)
    {
        ConnectionString = connectionString;
    }

    public static ConnectionValidator Create(DbProvider provider, string connectionString)
    {
        return provider switch
        {
            DbProvider.MsSql => new SqlServerConnectionValidator(connectionString),
            DbProvider.PostgreSQL => new PostgresConnectionValidator(connectionString),
            DbProvider.SQLite => new SqliteConnectionValidator(connectionString),
            _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, "Cannot validate a connection for an undefined provider."),
        };
    }

    public string ConnectionString { get; }

    /// <summary>
    /// The exception of the last check that failed, or null.
    /// </summary>
    public Exception? LastException { get; protected set; }

    public abstract string DatabaseName { get; }

    /// <summary>
    /// Opens a connection and closes it again. With serverOnly the server is asked without the
    /// database, so a database that does not exist yet still gives true.
    /// </summary>
    public bool IsConnectionValid(bool serverOnly = false)
    {
        try
        {
            using var connection = serverOnly ? CreateServerConnection() : CreateConnection();
            connection.Open();
            LastException = null;
            return true;
        }
        catch (Exception exception)
        {
            LastException = exception;
            return false;
        }
    }

    public abstract bool Exists();

    /// <summary>
    /// The names of the databases that the connection can reach.
    /// </summary>
    public abstract Task<IEnumerable<string>> GetDatabases();

    public Task<bool> IsForestDb() => HasTableAsync(FOREST_DB_TABLE);

    /// <summary>
    /// Whether the database opens, as the configuration panels ask a database they test.
    /// </summary>
    public bool IsValid() => IsConnectionValid(false);

    /// <summary>
    /// Whether the database holds every required table; a database that holds no table at all
    /// passes when canBeEmpty (a new database that the program fills).
    /// </summary>
    public bool IsValid(string[] tables, bool canBeEmpty)
    {
        if (canBeEmpty && Convert.ToInt64(ExecuteScalar(CreateConnection(), AllTablesCountSql) ?? -1L) == 0)
        {
            return true;
        }
        var missing = tables.FirstOrDefault(table => !HasTableAsync(table).GetAwaiter().GetResult());
        if (missing != null)
        {
            LastException ??= new ApplicationException("One or more required tables in the selected database not found, missing table: " + missing);
            return false;
        }
        return true;
    }

    public Task<bool> IsResultDb() => HasTableAsync(RESULT_DB_TABLE);

    public abstract bool UserHasPermission(DBPermission permission);

    protected abstract DbConnection CreateConnection();

    protected abstract DbConnection CreateServerConnection();

    /// <summary>
    /// SQL that counts the tables of the given name (parameter @name) in the database.
    /// </summary>
    protected abstract string TableCountSql { get; }

    /// <summary>
    /// SQL that counts all tables of the database.
    /// </summary>
    protected abstract string AllTablesCountSql { get; }

    protected async Task<bool> HasTableAsync(string tableName)
    {
        try
        {
            if (!Exists())
            {
                return false;
            }
            using var connection = CreateConnection();
            await connection.OpenAsync();
            using var command = connection.CreateCommand();
            command.CommandText = TableCountSql;
            AddParameter(command, "@name", tableName);
            return Convert.ToInt64(await command.ExecuteScalarAsync()) > 0;
        }
        catch (Exception exception)
        {
            LastException = exception;
            return false;
        }
    }

    /// <summary>
    /// Runs a scalar query on the given connection; null when the check fails.
    /// </summary>
    protected object? ExecuteScalar(DbConnection connection, string sql, params (string Name, object Value)[] parameters)
    {
        try
        {
            using (connection)
            {
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = sql;
                foreach (var (name, value) in parameters)
                {
                    AddParameter(command, name, value);
                }
                LastException = null;
                return command.ExecuteScalar();
            }
        }
        catch (Exception exception)
        {
            LastException = exception;
            return null;
        }
    }

    protected async Task<IEnumerable<string>> ReadNamesAsync(DbConnection connection, string sql)
    {
        var names = new List<string>();
        using (connection)
        {
            await connection.OpenAsync();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = await command.ExecuteReaderAsync();
            while (await reader.ReadAsync())
            {
                names.Add(reader.GetString(0));
            }
        }
        return names;
    }

    private static void AddParameter(DbCommand command, string name, object value)
    {
        var parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.Value = value;
        command.Parameters.Add(parameter);
    }
}

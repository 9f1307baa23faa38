/*
 * Holds a database type, provider and connection string, and works out the provider from the
 * string when none is given by trying each supported builder in turn. GetDatabaseName and ToString
 * parse the stored string again with the builder for the stored provider. Both rely on that
 * provider matching the string, and both throw NotImplementedException for Unknown.
 * IsDatabaseCreated switches both into a mode for a database that does not exist yet. The private
 * serialization constructor and GetObjectData share the key names used for saved settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Npgsql;

namespace Teldevex.Heureka.BaseLayer.DbHandling;

/// <summary>
/// A class that contains info on connection to a Database
/// </summary>
[Serializable]
public class DBInfo : ISerializable
{
    private DatabaseType _dbType;
    private DbProvider _provider;
    private string _connectionString;

    /// <summary>
    /// Defaults to true; when false, GetDatabaseName returns null and ToString ignores the
    /// connection string.
    /// </summary>
    public bool IsDatabaseCreated { get; set; } = true;

    /// <summary>
    /// Takes the provider as given, without checking that it matches the connection string.
    /// </summary>
    public DBInfo(DatabaseType dbType, DbProvider provider, string connectionString)
    {
        _dbType = dbType;
        _provider = provider;
        _connectionString = connectionString;
    }

    public DatabaseType DbType
    {
        get { return _dbType; }
        set { _dbType = value; }
    }

    public DbProvider Provider
    {
        get { return _provider; }
        // Provider can only be set at construction or in an object initializer, while
        // ConnectionString stays writable, so changing ConnectionString later never detects the
        // provider again.
        init { _provider = value; }
    }

    public string ConnectionString
    {
        get { return _connectionString; }
        set { _connectionString = value; }
    }

    public TimeSpan? ConnectionTimeOut { get; set; }

    /// <summary>
    /// Constructor setting the type of database, and then populate the info based on the provided connectionString
    /// </summary>
    public DBInfo(DatabaseType dbType, string connectionString)
    {
        _dbType = dbType;
        _connectionString = connectionString;

        try
        {
            // Each builder only parses the string without connecting; any builder that throws
            // counts as rejecting it.
            var potentialDbProviderSetups = new Dictionary<DbProvider, bool>
            {
                [DbProvider.MsSql] = testConnectionStringProvider(DbProvider.MsSql, connectionString),
                [DbProvider.SQLite] = testConnectionStringProvider(DbProvider.SQLite, connectionString),
                [DbProvider.PostgreSQL] = testConnectionStringProvider(DbProvider.PostgreSQL, connectionString),
            };

            if (!potentialDbProviderSetups.Values.Count(result => result == true).Equals(1))
            {
                _provider = DbProvider.Unknown;
            }
            else
            {
                // The result is the key of the only entry whose builder accepted the string.
                _provider = potentialDbProviderSetups.First(res => res.Value).Key;
            }
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            // A string that fails to parse leaves the object with an Unknown provider and an empty
            // connection string instead of failing construction.
            _provider = DbProvider.Unknown;
            _connectionString = string.Empty;
        }
        catch (ArgumentException)
        {
            _provider = DbProvider.Unknown;
            _connectionString = string.Empty;
        }
        catch (FormatException)
        {
            _provider = DbProvider.Unknown;
            _connectionString = string.Empty;
        }
        catch (Exception)
        {
            // Exceptions of any other type reach the caller unchanged.
            throw;
        }
    }

    /// <summary>
    /// Returns true only when the provider's builder constructor accepts the string; any exception,
    /// including the one for an unsupported provider, gives false. The builder is then discarded.
    /// </summary>
    private bool testConnectionStringProvider(DbProvider provider, string connectionString)
    {
        try
        {
            switch (provider)
            {
                case DbProvider.MsSql:
                    var sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
                    break;
                case DbProvider.SQLite:
                    var sqliteConnectionStringBuilder = new SqliteConnectionStringBuilder(connectionString);
                    break;
                case DbProvider.PostgreSQL:
                    var npgsqlConnectionStringBuilder = new NpgsqlConnectionStringBuilder(connectionString);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(provider), provider, null);
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Retrieves the database name from the connection string.
    /// </summary>
    /// <returns>The name of the database</returns>
    /// <exception cref="NotImplementedException"></exception>
    public string GetDatabaseName()
    {
        // Starting from the raw string means a null or empty connection string is returned as it
        // is rather than parsed.
        var databaseName = _connectionString;

        if (!IsDatabaseCreated) return null;

        if (_connectionString?.Length > 0)
        {
            switch (_provider)
            {
                case DbProvider.MsSql:
                    var sqlConnection = new SqlConnectionStringBuilder(_connectionString);
                    databaseName = sqlConnection.InitialCatalog;
                    break;
                case DbProvider.SQLite:
                    var sqliteConnection = new SqliteConnectionStringBuilder(_connectionString);
                    // SQLite keeps only the file name of the data source, so "data/plan.db" gives
                    // "plan.db".
                    databaseName = Path.GetFileName(sqliteConnection.DataSource);
                    break;
                case DbProvider.PostgreSQL:
                    var npgsqlConnection = new NpgsqlConnectionStringBuilder(_connectionString);
                    databaseName = npgsqlConnection.Database;
                    break;
                case DbProvider.Unknown: throw new NotImplementedException();
                default: throw new NotImplementedException();
            }
        }

        return databaseName;
    }

    public override string ToString()
    {
        // With a created database, a null or empty string skips the switch and is returned
        // unchanged.
        var result = _connectionString;

        if (!IsDatabaseCreated)
        {
            var newDb = "Create Database in Project Folder";

            result = $"{_provider.ToFullString()}; {newDb}";
        }
        else if (_connectionString?.Length > 0)
        {
            switch (_provider)
            {
                case DbProvider.MsSql:
                    var sqlConnection = new SqlConnectionStringBuilder(_connectionString);
                    // For example "Server=srv1;Database=Plan" shows as the provider text followed
                    // by "; srv1: Plan".
                    result = $"{_provider.ToFullString()}; {sqlConnection.DataSource}: {sqlConnection.InitialCatalog}";
                    break;
                case DbProvider.SQLite:
                    var sqliteConnection = new SqliteConnectionStringBuilder(_connectionString);
                    result = $"{_provider.ToFullString()}; {sqliteConnection.DataSource}";
                    break;
                case DbProvider.PostgreSQL:
                    var npgsqlConnection = new NpgsqlConnectionStringBuilder(_connectionString);
                    result = $"{_provider.ToFullString()}; {npgsqlConnection.Host}: {npgsqlConnection.Database}";
                    break;
                case DbProvider.Unknown: throw new NotImplementedException();
                default: throw new NotImplementedException();
            }
        }

        return result;
    }

    public override bool Equals(object obj)
    {
        var other = obj as DBInfo;
        if (other == null)
        {
            return false;
        }

        // Equality ignores DbType, ConnectionTimeOut and IsDatabaseCreated, and compares
        // connection strings ordinally and case-sensitively, so equivalent strings written in a
        // different order are unequal.
        return other._provider == _provider && other._connectionString == _connectionString;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(_provider, _connectionString);
    }

    // ISerializable functionality added for backwards compatability
    #region ISerializable Members

    private DBInfo(SerializationInfo info, StreamingContext context)
    {
        // Key names here must match GetObjectData exactly. "Type" holds the provider, not the
        // DatabaseType, and is required, because GetInt32 throws when it is missing.
        var type = info.GetInt32("Type");
        _provider = type.ToValidEnumOrDefault(DbProvider.Unknown);
        _connectionString = info.GetString("ConnectionString") ?? string.Empty;

        // DatabaseType is the only key read through TryGetValue rather than a required getter.
        info.TryGetValue("DatabaseType", out int dbType);
        _dbType = dbType.ToValidEnumOrDefault(default(DatabaseType));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Enums are stored as ints, so renumbering DbProvider or DatabaseType members changes how
        // saved settings are read back.
        info.AddValue("Type", (int)_provider);
        info.AddValue("ConnectionString", _connectionString);
        info.AddValue("DatabaseType", (int)_dbType);
    }

    #endregion
}

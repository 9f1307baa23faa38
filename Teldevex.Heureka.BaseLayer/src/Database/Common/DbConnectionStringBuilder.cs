/*
 * Builds the connection strings that the configuration panels keep for each engine. A password is
 * kept encrypted with the engine's name as pass phrase (CryptoProvider), as the panels read it
 * back; Decrypted gives the string with the plain password that the engine is opened with.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Npgsql;
using Teldevex.Heureka.BaseLayer.Security;

namespace Teldevex.Heureka.BaseLayer.Database.Common;

public static class DbConnectionStringBuilder
{
    public static string Sqlite(string database)
    {
        return new SqliteConnectionStringBuilder { DataSource = database, ForeignKeys = true }.ConnectionString;
    }

    public static string Postgres(string server, string database, int port, string userName, string password)
    {
        var builder = new NpgsqlConnectionStringBuilder { Host = server, Username = userName };
        if (!string.IsNullOrEmpty(database))
        {
            builder.Database = database;
        }
        if (port > 0)
        {
            builder.Port = port;
        }
        if (!string.IsNullOrEmpty(password))
        {
            builder.Password = CryptoProvider.EncryptString(password, DbProvider.PostgreSQL.ToString());
        }
        return builder.ConnectionString;
    }

    public static string SqlServer(string server, string database, string userName, string password, bool integratedSecurity)
    {
        var builder = new SqlConnectionStringBuilder { DataSource = server, IntegratedSecurity = integratedSecurity };
        if (!string.IsNullOrEmpty(database))
        {
            builder.InitialCatalog = database;
        }
        if (!integratedSecurity)
        {
            builder.UserID = userName ?? string.Empty;
            builder.Password = CryptoProvider.EncryptString(password ?? string.Empty, DbProvider.MsSql.ToString());
        }
        return builder.ConnectionString;
    }

    /// <summary>
    /// The connection string with its password decrypted; a password that is not encrypted (as one
    /// written by hand) is kept as it is.
    /// </summary>
    public static string Decrypted(DbProvider provider, string connectionString)
    {
        try
        {
            switch (provider)
            {
                case DbProvider.PostgreSQL:
                    var npgsql = new NpgsqlConnectionStringBuilder(connectionString);
                    if (!string.IsNullOrEmpty(npgsql.Password))
                    {
                        npgsql.Password = CryptoProvider.DecryptString(npgsql.Password, provider.ToString());
                    }
                    return npgsql.ConnectionString;
                case DbProvider.MsSql:
                    var sql = new SqlConnectionStringBuilder(connectionString);
                    if (!sql.IntegratedSecurity && !string.IsNullOrEmpty(sql.Password))
                    {
                        sql.Password = CryptoProvider.DecryptString(sql.Password, provider.ToString());
                    }
                    return sql.ConnectionString;
                default:
                    return connectionString;
            }
        }
        catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentException)
        {
            return connectionString;
        }
    }
}

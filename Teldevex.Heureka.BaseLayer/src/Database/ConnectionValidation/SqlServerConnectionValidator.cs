/*
 * ConnectionValidator for a SQL Server instance: the server is asked through its master database.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;

/// <summary>
/// The base keeps the connection string with its password decrypted, so every connection opened
/// here logs in with the plain password. A password that does not decrypt is kept as given.
/// </summary>
public class SqlServerConnectionValidator : ConnectionValidator
{
    public SqlServerConnectionValidator(string connectionString) : base(Common.DbConnectionStringBuilder.Decrypted(Common.DbProvider.MsSql, connectionString))
    {
    }

    public override string DatabaseName => new SqlConnectionStringBuilder(ConnectionString).InitialCatalog;

    public override bool Exists()
    {
        // SQL Server returns count(*) as an int, which the pattern needs. A failed query gives
        // null and so false, with the error kept in LastException.
        return ExecuteScalar(CreateServerConnection(), "SELECT count(*) FROM sys.databases WHERE name = @name", ("@name", DatabaseName)) is int count && count > 0;
    }

    public override Task<IEnumerable<string>> GetDatabases()
    {
        // Database ids 1 to 4 are the system databases, so only user databases are listed.
        return ReadNamesAsync(CreateServerConnection(), "SELECT name FROM sys.databases WHERE database_id > 4 ORDER BY name");
    }

    public override bool UserHasPermission(DBPermission permission)
    {
        // Creating a database is a server-wide right. Any other permission is checked on the
        // current database under its enum name in upper case. HAS_PERMS_BY_NAME gives 1 when the
        // right is held, so a result of 0 or NULL gives false.
        var sql = permission == DBPermission.CREATE_DATABASE
            ? "SELECT HAS_PERMS_BY_NAME(NULL, NULL, 'CREATE ANY DATABASE')"
            : "SELECT HAS_PERMS_BY_NAME(DB_NAME(), 'DATABASE', @permission)";
        return ExecuteScalar(CreateConnection(), sql, ("@permission", permission.ToString().ToUpperInvariant())) is int granted && granted == 1;
    }

    protected override DbConnection CreateConnection() => new SqlConnection(ConnectionString);

    protected override DbConnection CreateServerConnection()
    {
        return new SqlConnection(new SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = "master" }.ConnectionString);
    }

    protected override string TableCountSql => "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @name";

    protected override string AllTablesCountSql => "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'";
}

/*
 * ConnectionValidator for a PostgreSQL server: the server is asked through its maintenance
 * database, postgres.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Npgsql;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;

public class PostgresConnectionValidator : ConnectionValidator
{
    public PostgresConnectionValidator(string connectionString) : base(Common.DbConnectionStringBuilder.Decrypted(Common.DbProvider.PostgreSQL, connectionString))
    {
    }

    public override string DatabaseName => new NpgsqlConnectionStringBuilder(ConnectionString).Database ?? string.Empty;

    public override bool Exists()
    {
        return ExecuteScalar(CreateServerConnection(), "SELECT count(*) FROM pg_database WHERE datname = @name", ("@name", DatabaseName)) is long count && count > 0;
    }

    public override Task<IEnumerable<string>> GetDatabases()
    {
        return ReadNamesAsync(CreateServerConnection(), "SELECT datname FROM pg_database WHERE NOT datistemplate ORDER BY datname");
    }

    /// <summary>
    /// Creating a database takes the CREATEDB right (or a superuser); the rest is granted to a
    /// database's owner.
    /// </summary>
    public override bool UserHasPermission(DBPermission permission)
    {
        return ExecuteScalar(CreateServerConnection(), "SELECT rolcreatedb OR rolsuper FROM pg_roles WHERE rolname = current_user") is true;
    }

    protected override DbConnection CreateConnection() => new NpgsqlConnection(ConnectionString);

    protected override DbConnection CreateServerConnection()
    {
        return new NpgsqlConnection(new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "postgres" }.ConnectionString);
    }

    /// <summary>The program's tables are named in lower case here, as PostgreSQL folds unquoted names.</summary>
    protected override string TableCountSql => "SELECT count(*) FROM information_schema.tables WHERE table_schema = current_schema() AND table_name = lower(@name)";

    protected override string AllTablesCountSql => "SELECT count(*) FROM information_schema.tables WHERE table_schema = current_schema()";
}

/*
 * Creates result database contexts for a provider and connection string, or for a SQLite file.
 */
using Microsoft.Data.Sqlite;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb;

public static class ResultDbContextFactory
{
    public static ResultDbContext CreateDbContext(DbProvider provider, string connectionString)
    {
        return new ResultDbContext(ContextOptions.Create<ResultDbContext>(provider, connectionString));
    }

    public static ResultDbContext CreateSqliteContext(string path)
    {
        return CreateDbContext(DbProvider.SQLite, new SqliteConnectionStringBuilder { DataSource = path }.ConnectionString);
    }
}

/*
 * Creates forest database contexts for a provider and connection string, or for a SQLite file.
 */
using Microsoft.Data.Sqlite;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb;

public static class ForestDbContextFactory
{
    public static ForestDbContext CreateDbContext(DbProvider provider, string connectionString)
    {
        return new ForestDbContext(ContextOptions.Create<ForestDbContext>(provider, connectionString));
    }

    public static ForestDbContext CreateSqliteContext(string path)
    {
        return CreateDbContext(DbProvider.SQLite, new SqliteConnectionStringBuilder { DataSource = path }.ConnectionString);
    }
}

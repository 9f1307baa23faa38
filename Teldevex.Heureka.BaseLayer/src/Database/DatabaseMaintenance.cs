/*
 * Keeps a forest or result database in step with the program's model. A database made by the
 * program gets its tables from the model (EnsureCreated), as the schema ships here without
 * migration scripts; UpdateIfNecessary makes the tables of a database that has none yet.
 * GetDatabaseSizeMb and CompactDatabase ask and shrink the database on its own engine.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.BaseLayer.Database;

public static class DatabaseMaintenance
{
    public static void UpdateIfNecessary(DbContext context)
    {
        context.Database.EnsureCreated();
    }

    /// <summary>
    /// The version of the program whose model made the database's tables, or null when the
    /// database has no tables of this model.
    /// </summary>
    public static Version? GetDatabaseVersion(DbContext context)
    {
        var creator = context.GetService<IRelationalDatabaseCreator>();
        if (!creator.Exists())
        {
            return null;
        }
        var firstTable = context.Model.GetEntityTypes().First().GetTableName();
        try
        {
            using var command = context.Database.GetDbConnection().CreateCommand();
            context.Database.OpenConnection();
            command.CommandText = $"SELECT count(*) FROM \"{firstTable}\"";
            command.ExecuteScalar();
            return typeof(DatabaseMaintenance).Assembly.GetName().Version;
        }
        catch (Exception)
        {
            return null;
        }
        finally
        {
            context.Database.CloseConnection();
        }
    }

    /// <summary>
    /// The size in MB of the database's data (Rows) or of its log (Log): SQL Server's files,
    /// PostgreSQL's database (it keeps no log per database) and the SQLite file and its
    /// write-ahead log.
    /// </summary>
    public static async Task<int> GetDatabaseSizeMb(this DbContext context, DbFileType fileType)
    {
        string sql;
        if (context.Database.IsSqlServer())
        {
            sql = "SELECT CAST(COALESCE(SUM(CAST(size AS bigint)), 0) / 128 AS int) FROM sys.database_files WHERE type = " + (int)fileType;
        }
        else if (context.Database.IsNpgsql())
        {
            sql = fileType == DbFileType.Log ? "SELECT 0" : "SELECT CAST(pg_database_size(current_database()) / 1048576 AS int)";
        }
        else
        {
            var file = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(context.Database.GetDbConnection().ConnectionString).DataSource;
            var path = fileType == DbFileType.Log ? file + "-wal" : file;
            return System.IO.File.Exists(path) ? (int)(new System.IO.FileInfo(path).Length / 1048576) : 0;
        }
        try
        {
            await context.Database.OpenConnectionAsync();
            using var command = context.Database.GetDbConnection().CreateCommand();
            command.CommandText = sql;
            return Convert.ToInt32(await command.ExecuteScalarAsync());
        }
        finally
        {
            context.Database.CloseConnection();
        }
    }

    /// <summary>
    /// Gives the space of deleted rows back: SQL Server shrinks its data file towards targetSizeMb,
    /// PostgreSQL and SQLite rewrite the database (VACUUM).
    /// </summary>
    public static Task CompactDatabase(this DbContext context, int targetSizeMb)
    {
        var sql = context.Database.IsSqlServer() ? "DBCC SHRINKFILE (1, " + targetSizeMb + ")" : "VACUUM";
        return context.Database.ExecuteSqlRawAsync(sql);
    }
}

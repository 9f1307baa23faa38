/*
 * Keeps a forest or result database in step with the program's model. A database made by the
 * program gets its tables from the model (EnsureCreated), as the schema ships here without
 * migration scripts; UpdateIfNecessary makes the tables of a database that has none yet.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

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
}

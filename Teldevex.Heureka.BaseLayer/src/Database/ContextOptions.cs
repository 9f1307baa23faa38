/*
 * Points a context's options at the engine that a DbProvider names, with the given connection
 * string (its kept password decrypted). Shared by the forest and the result context factories.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.BaseLayer.Database;

internal static class ContextOptions
{
    public static DbContextOptions<TContext> Create<TContext>(DbProvider provider, string connectionString) where TContext : DbContext
    {
        var builder = new DbContextOptionsBuilder<TContext>();
        connectionString = DbConnectionStringBuilder.Decrypted(provider, connectionString);
        switch (provider)
        {
            case DbProvider.MsSql:
                builder.UseSqlServer(connectionString);
                break;
            case DbProvider.SQLite:
                builder.UseSqlite(connectionString);
                break;
            case DbProvider.PostgreSQL:
                builder.UseNpgsql(connectionString);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(provider), provider, "Cannot create a database context for an undefined provider.");
        }
        return builder.Options;
    }
}

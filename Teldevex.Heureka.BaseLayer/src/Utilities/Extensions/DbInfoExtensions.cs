/*
 * Turns a DBInfo into an Entity Framework Core context for the forest or result database, using
 * its provider and connection string. When ConnectionTimeOut is set, it is applied as the command
 * timeout. CreateContext picks the context type from DbType. The Using helpers create a context,
 * run a delegate on it and dispose it. DatabaseExists asks a ConnectionValidator built from the
 * same provider and connection string.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="DBInfo"/> aimed to help with runnning queries
    /// </summary>
    public static class DbInfoExtensions
    {
        /// <summary>
        /// Create a new database context from the database info
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <returns></returns>
        public static ForestDbContext CreateForestContext(this DBInfo dbInfo)
        {
            var context = ForestDbContextFactory.CreateDbContext(dbInfo.Provider, dbInfo.ConnectionString);
            if (dbInfo.ConnectionTimeOut.HasValue)
            {
                // SetCommandTimeout takes seconds and affects commands run through this context
                // only. When ConnectionTimeOut is null, the provider's default stays in place.
                context.Database.SetCommandTimeout(dbInfo.ConnectionTimeOut.Value);
            }
            return context;
        }

        /// <summary>
        /// Create a new database context from the database info
        /// </summary>
        /// <param name="dbInfo"></param>
        public static ResultDbContext CreateResultContext(this DBInfo dbInfo)
        {
            var context = ResultDbContextFactory.CreateDbContext(dbInfo.Provider, dbInfo.ConnectionString);
            if (dbInfo.ConnectionTimeOut.HasValue)
            {
                context.Database.SetCommandTimeout(dbInfo.ConnectionTimeOut.Value);
            }
            return context;
        }

        /// <summary>
        /// Create an appropriate database context from the database info
        /// </summary>
        /// <param name="dbInfo"></param>
        public static DbContext CreateContext(this DBInfo dbInfo)
        {
            // Any DbType other than ForestDb or ResultDb throws InvalidOperationException. Callers
            // get the base DbContext type.
            return dbInfo.DbType switch
            {
                DatabaseType.ForestDb => dbInfo.CreateForestContext(),
                DatabaseType.ResultDb => dbInfo.CreateResultContext(),
                _ => throw new InvalidOperationException(
                    "Cannot create a DbContext of an undefined type."),
            };
        }

        /// <summary>
        /// Create a new database context and immediately throw it away after running the
        /// delegate provided
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <param name="action"></param>
        public static void UsingForestContext(this DBInfo dbInfo, Action<ForestDbContext> action)
        {
            // The context is disposed when this method returns, even if the action throws. The
            // action must not keep the context or start work on it that outlives the call.
            using var context = dbInfo.CreateForestContext();
            action(context);
        }

        /// <summary>
        /// Create a new database context and immediately throw it away after running the
        /// delegate provided
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <param name="func"></param>
        public static T UsingForestContext<T>(this DBInfo dbInfo, Func<ForestDbContext, T> func)
        {
            // The result is returned after the context is disposed, so func must materialise any
            // query. An unexecuted IQueryable returned here would stay bound to a disposed
            // context.
            using var context = dbInfo.CreateForestContext();
            return func(context);
        }

        /// <summary>
        /// Create a new database context and immediately throw it away after running the
        /// delegate provided
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <param name="action"></param>
        public static void UsingResultContext(this DBInfo dbInfo, Action<ResultDbContext> action)
        {
            using var context = dbInfo.CreateResultContext();
            // The context ends when the action returns or throws, so nothing may hold on to it
            // afterwards.
            action(context);
        }

        /// <summary>
        /// Create a new database context and immediately throw it away after running the
        /// delegate provided
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <param name="func"></param>
        public static T UsingResultContext<T>(this DBInfo dbInfo, Func<ResultDbContext, T> func)
        {
            using var context = dbInfo.CreateResultContext();
            // As with the forest variant, query results must be materialised inside func, because
            // the context is disposed before the caller sees the value.
            return func(context);
        }

        /// <summary>
        /// Determines if the database referenced by the dbInfo exists
        /// </summary>
        /// <param name="dbInfo"></param>
        public static bool DatabaseExists(this DBInfo dbInfo)
        {
            // A new validator is created on every call, and no DbContext is built for this check.
            return ConnectionValidator.Create(dbInfo.Provider, dbInfo.ConnectionString).Exists();
        }
    }
}

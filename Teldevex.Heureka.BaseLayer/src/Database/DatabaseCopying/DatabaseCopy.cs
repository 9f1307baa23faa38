/*
 * Copies rows between two databases of the same model, one table at a time (CopyTable), and puts
 * tables in an order where each comes after the tables its rows refer to (InDependencyOrder), as
 * ForestDbContext.CopyDataTo and DatabaseToDatabaseCopy copy whole databases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Teldevex.Heureka.BaseLayer.Database.DatabaseCopying;

public static class DatabaseCopy
{
    /// <summary>
    /// Reads every row of the entity type from src, untracked, and inserts them into dst.
    /// </summary>
    public static async Task CopyTable(DbContext src, DbContext dst, Type entityType)
    {
        var rows = await ((IQueryable<object>)typeof(DatabaseCopy).GetMethod(nameof(query), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!
            .MakeGenericMethod(entityType).Invoke(null, [src])!).ToListAsync();
        await dst.AddRangeAsync(rows);
        await dst.SaveChangesAsync();
        foreach (var entry in dst.ChangeTracker.Entries().ToList())
        {
            entry.State = EntityState.Detached;
        }
    }

    private static IQueryable<object> query<T>(DbContext context) where T : class => context.Set<T>().AsNoTracking();

    /// <summary>
    /// The given entity types, each after the types that its foreign keys point at.
    /// </summary>
    public static List<Type> InDependencyOrder(IModel model, IEnumerable<Type> types)
    {
        var remaining = types.ToList();
        var ordered = new List<Type>();
        while (remaining.Count > 0)
        {
            var ready = remaining.Where(t => model.FindEntityType(t).GetForeignKeys()
                    .All(fk => fk.PrincipalEntityType.ClrType == t || !remaining.Contains(fk.PrincipalEntityType.ClrType)))
                .ToList();
            if (ready.Count == 0)
            {
                ready = remaining;
            }
            ordered.AddRange(ready);
            remaining = remaining.Except(ready).ToList();
        }
        return ordered;
    }
}

/*
 * Writes many rows of one entity type at once through a context: the rows given, not the rows
 * their navigations reach (each table is written by its own call), are added untracked by
 * later queries and saved in one SaveChanges, inside the context's current transaction when the
 * caller has begun one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Teldevex.Heureka.BaseLayer.Database.BulkOperations;

public class DbBulkOperation
{
    private readonly DbContext _context;

    private DbBulkOperation(DbContext context)
    {
        _context = context;
    }

    public static DbBulkOperation Create(DbContext context) => new DbBulkOperation(context);

    public void BulkInsert<T>(IEnumerable<T> entities) where T : class
    {
        add(entities);
        save();
    }

    public async Task BulkInsertAsync<T>(IEnumerable<T> entities, CancellationToken cancellationToken = default) where T : class
    {
        add(entities);
        await _context.SaveChangesAsync(cancellationToken);
        forgetAll();
    }

    public void BulkUpdate<T>(IEnumerable<T> entities) where T : class
    {
        _context.Set<T>().UpdateRange(entities);
        save();
    }

    public void SingleInsert<T>(T entity) where T : class
    {
        _context.Set<T>().Add(entity);
        save();
    }

    private void add<T>(IEnumerable<T> entities) where T : class
    {
        foreach (var entity in entities)
            _context.Entry(entity).State = EntityState.Added;
    }

    /// <summary>
    /// Saves and then forgets the written rows, as a bulk write leaves nothing tracked.
    /// </summary>
    private void save()
    {
        _context.SaveChanges();
        forgetAll();
    }

    private void forgetAll()
    {
        foreach (var entry in _context.ChangeTracker.Entries().ToList())
        {
            entry.State = EntityState.Detached;
        }
    }
}

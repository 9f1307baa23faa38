// EFCore.BulkExtensions, a replacement doing the work through EF Core itself: BulkUpdate writes
// every column of the given (untracked) entities to their rows in one SaveChanges, inside the
// context's open transaction, and leaves them untracked again, as the library's bulk update does.
// Only the member the callers use.
using Microsoft.EntityFrameworkCore;

namespace EFCore.BulkExtensions
{
    public static class DbContextBulkExtensions
    {
        public static void BulkUpdate<T>(this DbContext context, IList<T> entities) where T : class
        {
            var entries = entities.Distinct().Select(entity => context.Entry(entity)).ToList();
            foreach (var entry in entries)
                entry.State = EntityState.Modified;
            context.SaveChanges();
            foreach (var entry in entries)
                entry.State = EntityState.Detached;
        }
    }
}

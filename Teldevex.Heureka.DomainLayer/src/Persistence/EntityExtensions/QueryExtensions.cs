/*
 * Adds eager-loading includes to a query after removing duplicates, so each navigation path is
 * included once, and filters that apply only when their condition holds.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions;

/// <summary>
/// Query extensions for EF context query objects
/// </summary>
public static class QueryExtensions
{
    /// <summary>
    /// Extension to add both distinct and includes to a query. Fixes a bug in ef_core bulkextensions library that does not 
    /// handle includes when using ReadAllAsync method with TrackingType.NoTrackingWithIdentityResolution option since that query 
    /// uses Distinct which removes duplicate parent entities which equals to including only first child entity per parent.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="query"></param>
    /// <param name="includes"></param>
    /// <returns></returns>
    public static IQueryable<T> ApplyDistinctIncludes<T>(this IQueryable<T> query, IEnumerable<Expression<Func<T, object>>> includes) where T : class
    {
        //prevents double inclusion
        foreach (var inc in includes.GroupBy(i => i.GetPropertyPath())
                                    .Select(g => g.First()))
        {
            // Grouping keys on the dotted path from GetPropertyPath, so two selectors x => x.A
            // become one Include of A. The first selector of each path is kept, and the groups
            // follow the order in which each path first appears.
            query = query.Include(inc);
        }

        return query;
    }

    /// <summary>
    /// Adds the filter only when the condition holds, so optional filters chain without branches.
    /// </summary>
    public static IQueryable<T> WhereIf<T>(this IQueryable<T> query, bool condition, Expression<Func<T, bool>> predicate)
    {
        return condition ? query.Where(predicate) : query;
    }
}

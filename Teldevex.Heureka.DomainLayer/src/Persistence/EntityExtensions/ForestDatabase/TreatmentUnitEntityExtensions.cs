/*
 * Looks up treatment units by GUID, one at a time or in batches, through Entity Framework Core
 * compiled queries held in static fields. Each lookup has a synchronous and an asynchronous
 * wrapper that only forward to the compiled delegate, so LINQ translation happens once per process
 * rather than on every call. A separate year filter restricts treatment unit queries by the year
 * of their Date. It is built as an expression so that it is translated into the database query.
 */
using System.Linq.Expressions;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase;

/// <summary>
/// Defines extension methods for the TreatmentUnitEntity collection classes.
/// </summary>
public static class TreatmentUnitEntityExtensions
{
    /// <summary>
    /// Compiled once and shared by every context; SingleOrDefault yields null when no unit has the
    /// GUID and throws if more than one does.
    /// </summary>
    public static readonly Func<ForestDbContext, Guid, Task<TreatmentUnitEntity>> SingleTreatmentUnitAsyncPre =
        EF.CompileAsyncQuery((ForestDbContext context, Guid guid) =>
            context.TreatmentUnits.SingleOrDefault(tu => tu.TreatmentUnitGuid == guid));

    public static readonly Func<ForestDbContext, Guid, TreatmentUnitEntity> SingleTreatmentUnitPre =
        EF.CompileQuery((ForestDbContext context, Guid guid) =>
            context.TreatmentUnits.SingleOrDefault(tu => tu.TreatmentUnitGuid == guid));

    /// <summary>
    /// The list is passed as a query parameter, so Contains becomes a set membership test in the
    /// database; the returned async sequence is lazy and runs only when enumerated, while the
    /// context is still alive.
    /// </summary>
    public static readonly Func<ForestDbContext, IReadOnlyList<Guid>, IAsyncEnumerable<TreatmentUnitEntity>> 
        TreatmentUnitsByGuidsAsyncPre =
            EF.CompileAsyncQuery((ForestDbContext context, IReadOnlyList<Guid> guids) =>
                context.TreatmentUnits.Where(tu => guids.Contains(tu.TreatmentUnitGuid)));

    /// <summary>
    /// ToList inside the compiled query makes the call execute immediately and return materialised
    /// entities.
    /// </summary>
    public static readonly Func<ForestDbContext, IReadOnlyList<Guid>, List<TreatmentUnitEntity>>
        TreatmentUnitsByGuidsPre =
            EF.CompileQuery((ForestDbContext context, IReadOnlyList<Guid> guids) =>
                context.TreatmentUnits.Where(tu => guids.Contains(tu.TreatmentUnitGuid))
                    .ToList());

    #region Async

    /// <summary>
    /// Gets treatment units by their guid.
    /// </summary>
    /// <param name="context">The current <see cref="ForestDbContext" />.</param>
    /// <param name="guid">The guid of the treatment unit to retrieve.</param>
    /// <returns>Task containing a <see cref="TreatmentUnitEntity" /> if found. Otherwise null.</returns>
    public static Task<TreatmentUnitEntity> SingleTreatmentUnitAsync(this ForestDbContext context, Guid guid)
    {
        // Forwards to the compiled delegate; the task completes with null when nothing matches.
        return SingleTreatmentUnitAsyncPre.Invoke(context, guid);
    }

    #endregion

    #region Sync

    /// <summary>
    /// Gets treatment units by their guid.
    /// </summary>
    /// <param name="context">The current <see cref="ForestDbContext" />.</param>
    /// <param name="guid">The guid of the treatment unit to retrieve.</param>
    /// <returns> A <see cref="TreatmentUnitEntity" /> if found. Otherwise null.</returns>
    public static TreatmentUnitEntity SingleTreatmentUnit(this ForestDbContext context, Guid guid)
    {
        return SingleTreatmentUnitPre.Invoke(context, guid);
    }

    #endregion

    #region Async

    /// <summary>
    /// Gets treatment units by a straight-through collection of guids.
    /// </summary>
    /// <param name="context">The current <see cref="ForestDbContext" />.</param>
    /// <param name="guids">A straight-through collection of guids to retrieve as treatment units.</param>
    /// <returns>An IAsyncEnumerable over return results.</returns>
    public static IAsyncEnumerable<TreatmentUnitEntity> TreatmentUnitsByGuidsAsync(
        this ForestDbContext context,
        IReadOnlyList<Guid> guids)
    {
        // Returns the compiled query's sequence without enumerating it, so no database work
        // happens until the caller iterates.
        return TreatmentUnitsByGuidsAsyncPre.Invoke(context, guids);
    }
        
    #endregion

    #region Sync

    /// <summary>
    /// Gets treatment units by a straight-through collection of guids.
    /// </summary>
    /// <param name="context">The current <see cref="ForestDbContext" />.</param>
    /// <param name="guids">A straight-through collection of guids to retrieve as treatment units.</param>
    /// <returns>A list of the return results.</returns>
    public static List<TreatmentUnitEntity> TreatmentUnitsByGuids(this ForestDbContext context, IReadOnlyList<Guid> guids)
    {
        return TreatmentUnitsByGuidsPre.Invoke(context, guids);
    }

    #endregion

    /// <summary>
    /// Returns the results where the specified year range is included. Note
    /// that there may be additional constraints for treatment year - this only
    /// adds constraints based on the min and max year.
    /// </summary>
    /// <param name="query">The query to filter.</param>
    /// <param name="minYear">The minimum included year.</param>
    /// <param name="maxYear">The maximum included year.</param>
    public static IQueryable<TreatmentUnitEntity> WhereTreatmentUnitYearIsValid(
        this IQueryable<TreatmentUnitEntity> query,
        int? minYear,
        int? maxYear)
    {
        // Adds the filter to the query without executing it, so further operators can be chained.
        return query.Where(IsTreatmentUnitYearValid(minYear, maxYear));
    }

    /// <summary>
    /// Gets a lambda expression that evaluates treatment years against a minimum and
    /// maximum value, with null being an acceptable value for both.
    /// </summary>
    /// <param name="minYear">The minimum treatment year.</param>
    /// <param name="maxYear">The maximum treatment year.</param>
    public static Expression<Func<TreatmentUnitEntity, bool>> IsTreatmentUnitYearValid(int? minYear,
        int? maxYear)
    {
        // A bound that is null, zero or negative is ignored, but units without a Date are always
        // excluded; for example, minYear 2020 with maxYear 0 keeps a unit dated 2021, drops one
        // dated 2019 and drops one with no Date.
        return treatmentUnit => treatmentUnit.Date.HasValue
                       && (minYear == null || minYear <= 0 || treatmentUnit.Date.Value.Year >= minYear)
                       && (maxYear == null || maxYear <= 0 || treatmentUnit.Date.Value.Year <= maxYear);
    }
}

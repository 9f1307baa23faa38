using System.Collections.Generic;


namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// When aggregating over several periods, not all aggregates are compatible. For instance, summing a set of snapshot values such 
    /// as volume within a standing ignores double-counting (same volume in two successive years are summed to the total volume,
    /// although they refer to the same trees). And averaging flow values such as growth is not meaningful in itself, since the
    /// result obviously will scale with the time span used.
    /// 
    /// In order to avoid problems with the order of aggregation (aggregate single results into total and then apply unit transform, or
    /// apply unit transform to single results and then apply total function?), the family of total aggregates does not refer to result
    /// aggregates but to single-period aggregates. This makes it impossible to "abuse" aggregates by combining them in non intended ways.
    /// </summary>
    [System.Serializable]
    public abstract class TotalAggregate
    {
        /// <summary>
        /// Computes the total for the periods in the supplied reader, or a subset of these
        /// if such a subset is indicated by formulas related to this aggregate
        /// </summary>
        /// <returns>A nullable double value with the computed total or null if computation was not
        /// possible. Null may come out in cases when this aggregate function is incomplete for some of
        /// the included periods. If this happens, the list of compatible aggregates passed via the
        /// last parameter can be analyzed to determine which aggregates to use instead, 
        /// this implicates a choice between inclusion of a subset of the periods or the deployment
        /// of an aggregate type different from this one.</returns>
        public abstract double? GetTotal(ResultReader reader, out IList<PeriodAggregate> excludedAggregates);

        /// <summary>
        /// Computes the total of the results of the indicated periods, or null
        /// if this function is not compatible with the indicated period.
        /// If the total cannot be computed for some non-intrinsic reason (such as resource
        /// limitations or ill formulas for harvest cost or earnings) the excludedAggregates
        /// argument will provide a list of per period aggregates that can be inspected to
        /// find out a way to compute the total. This may also implicate a re-planning of
        /// the harvest section.
        /// </summary>
        /// <param name="reader">A reader of results</param>
        /// <param name="periods">Periods to consider, if null all periods in the reader are considered</param>
        /// <param name="excludedAggregates">If the total is null, this list will indicate which excluded periods could merit a closer look on why they cannot be handled</param>
        /// <returns>The total or null if no such total can be computed</returns>
        public abstract double? GetTotal(ResultReader reader, IList<int> periods, out IList<PeriodAggregate> excludedAggregates);


        /// <summary>
        /// Unit of the value returned by GetTotal. Callers have no other way to get the unit, since
        /// a total refers to single-period aggregates and not to result aggregates carrying their
        /// own unit transform. The unit transform is already applied before the total function, so
        /// the order of aggregation is fixed and this string describes the finished total.
        /// Implementations should report it even when GetTotal returns null, so that a replacement
        /// aggregate chosen from the excluded list can be compared on the same unit.
        /// </summary>
        public abstract string GetUnit();
    }
}
